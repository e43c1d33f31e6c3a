// Stand-in for the report viewer's ReportParameter (the package is not served here): a named value
// that the stand-in LocalReport prints.
namespace Microsoft.Reporting.WinForms
{
    public class ReportParameter
    {
        public ReportParameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public string Value { get; }
    }
}
