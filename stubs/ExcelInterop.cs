// Stand-in for Microsoft.Office.Interop.Excel. Excel is a host program and is not rebuilt: these
// are plain interfaces with only the members the program calls, and nothing here implements
// them, so the income export finds no Excel to start and says so.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlWBATemplate
    {
        xlWBATWorksheet
    }

    public interface Application
    {
        bool Visible { get; set; }
        Workbooks Workbooks { get; }
    }

    public interface Workbooks
    {
        Workbook Add(object template);
    }

    public interface Workbook
    {
        Sheets Worksheets { get; }
    }

    public interface Sheets
    {
        int Count { get; }
        Worksheet this[int index] { get; }
        object Add(object After);
    }

    public interface Worksheet
    {
        string Name { get; set; }
        Range Range { get; }
        Range Columns { get; }
    }

    /// <summary>
    /// A block of cells; indexing it by two corner cells gives the block between them.
    /// </summary>
    public interface Range
    {
        Range this[object from, object to] { get; }
        object NumberFormat { get; set; }
        object AutoFit();
    }
}
