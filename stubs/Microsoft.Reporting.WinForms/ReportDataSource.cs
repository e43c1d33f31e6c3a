// Stand-in for the report viewer's ReportDataSource (the package is not served here): a named list of
// rows that the stand-in LocalReport prints as a table.
namespace Microsoft.Reporting.WinForms
{
    public class ReportDataSource
    {
        public ReportDataSource(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }
}
