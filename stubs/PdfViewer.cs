// Stand-in for Spire.PdfViewer's WPF viewer, a PDF renderer that no registry here serves. It does
// not render the PDF: its print document is one page that names the loaded file. Only the
// members the program calls are here.
using System.Windows.Controls;
using System.Windows.Documents;

namespace Spire.PdfViewer.Wpf
{
    public class PdfViewer
    {
        public PrintDialog PrintDialog { get; set; }

        public FixedDocument PrintDocument { get; private set; }

        public void LoadFromFile(string fileName)
        {
            FixedPage page = new FixedPage();
            page.Children.Add(new TextBlock { Text = fileName, Margin = new System.Windows.Thickness(48) });
            PageContent content = new PageContent();
            ((System.Windows.Markup.IAddChild)content).AddChild(page);
            PrintDocument = new FixedDocument();
            PrintDocument.Pages.Add(content);
        }
    }
}
