// Stand-in for iTextSharp's XML Worker (iTextSharp.tool.xml), which no registry here serves for
// the LGPL port. It hands the XHTML on to the port's own HtmlWorker, so the document gets the
// text and tables of the markup. Only the members the program calls are here.
using System.IO;
using iTextSharp.text;
using iTextSharp.text.html.simpleparser;
using iTextSharp.text.pdf;

namespace iTextSharp.tool.xml
{
    public class XMLWorkerHelper
    {
        public static XMLWorkerHelper GetInstance()
        {
            return new XMLWorkerHelper();
        }

        /// <summary>
        /// Adds each element of the markup to the open document that the writer writes.
        /// </summary>
        public void ParseXHtml(PdfWriter writer, Document doc, TextReader reader)
        {
            foreach (IElement element in HtmlWorker.ParseToList(reader, new StyleSheet()))
            {
                doc.Add(element);
            }
        }
    }
}
