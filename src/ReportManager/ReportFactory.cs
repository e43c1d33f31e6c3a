using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Reporting.WinForms;
using ReportManager.Enum;

namespace ReportManager
{
    /// <summary>
    /// Renders a report layout with its parameters and data sources into a file.
    /// </summary>
    public class ReportFactory
    {
        private readonly string _folder;
        private readonly ReportFormat _format;

        /// <param name="folder">where the file is written; empty: the temporary folder</param>
        /// <param name="format">the file's format</param>
        public ReportFactory(string folder, ReportFormat format)
        {
            _folder = string.IsNullOrEmpty(folder) ? Path.GetTempPath() : folder;
            _format = format;
        }

        /// <summary>
        /// Renders the report
        /// </summary>
        /// <returns>the path of the file written</returns>
        public string GenerateReport(ReportsLayout layout, List<ReportParameter> parameters, List<ReportDataSource> dataSources)
        {
            var report = new LocalReport { DisplayName = layout.ToString() };
            foreach (var dataSource in dataSources)
                report.DataSources.Add(dataSource);
            report.SetParameters(parameters);

            var file = Path.Combine(_folder, $"{layout}_{Guid.NewGuid():N}.{_format.ToString().ToLower()}");
            File.WriteAllBytes(file, report.Render(_format.ToString().ToUpper()));
            return file;
        }
    }
}
