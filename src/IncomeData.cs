/*
 * A plain data holder with no logic. Apart from the integer fldId, the fldChecked flag and the
 * SolidColorBrush in BG, every field is a string, so dates and amounts are held as already
 * formatted text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Repository;

using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Klinik.Menu
{
    public class IncomeData
    {
        public int fldId { get; set; }
        public string Tlf { get; set; }
        public string Date { get; set; }
        public string FacturaNumber { get; set; }
        public string Payment { get; set; }
        public string WET { get; set; }
        public string Price { get; set; }
        public bool fldChecked { get; set; }
        public SolidColorBrush BG { get; set; }
        public string Missing { get; set; }
        public string Indbetalt { get; set; }
        public string fakturaType { get; set; }
    }
}
