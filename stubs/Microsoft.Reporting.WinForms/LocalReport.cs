// Stand-in for the report viewer's LocalReport (the package is not served here). It reads no RDLC
// layout: Render("PDF") writes a plain PDF with PdfPig, in Helvetica: the layout's name, each
// parameter, then each data source as a table of its rows' public property values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace Microsoft.Reporting.WinForms
{
    public class LocalReport
    {
        private const double Margin = 40, LineHeight = 14, FontSize = 9;

        private readonly List<ReportParameter> _parameters = new List<ReportParameter>();

        /// <summary>
        /// The layout's name, printed as the title
        /// </summary>
        public string DisplayName { get; set; }

        public IList<ReportDataSource> DataSources { get; } = new List<ReportDataSource>();

        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            _parameters.AddRange(parameters);
        }

        /// <summary>
        /// Renders the report as PDF, the one format the server asks for
        /// </summary>
        public byte[] Render(string format)
        {
            var lines = new List<string> { DisplayName, "" };
            lines.AddRange(_parameters.Select(p => $"{p.Name}: {p.Value}"));

            foreach (var source in DataSources)
            {
                lines.Add("");
                lines.Add(source.Name);
                var rows = ((IEnumerable)source.Value).Cast<object>().ToArray();
                if (rows.Length == 0)
                    continue;

                var properties = rows[0].GetType().GetProperties();
                lines.Add(string.Join(" | ", properties.Select(p => p.Name)));
                lines.AddRange(rows.Select(r => string.Join(" | ", properties.Select(p => cell(p.GetValue(r))))));
            }

            var builder = new PdfDocumentBuilder();
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            PdfPageBuilder page = null;
            double y = 0;
            foreach (var line in lines)
            {
                if (page == null || y < Margin)
                {
                    page = builder.AddPage(PageSize.A4, isPortrait: false);
                    y = page.PageSize.Height - Margin;
                }

                page.AddText(plain(line), FontSize, new PdfPoint(Margin, y), font);
                y -= LineHeight;
            }

            return builder.Build();
        }

        private static string cell(object value)
        {
            return Convert.ToString(value, CultureInfo.CurrentCulture) ?? "";
        }

        /// <summary>
        /// Folds accents to plain letters, which Helvetica's encoding here lacks; other characters become '?'
        /// </summary>
        private static string plain(string text)
        {
            var result = new StringBuilder();
            foreach (var c in (text ?? "").Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark)
                    continue;
                result.Append(c < 128 ? c : '?');
            }
            return result.ToString();
        }
    }
}
