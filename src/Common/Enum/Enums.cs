namespace Common.Enum
{
    /// <summary>
    /// When a scheduled job repeats; stored as its number.
    /// </summary>
    public enum RepeatType
    {
        Daily,
        Weekly,
        Monthly,
        Day,
        WeekDay
    }

    /// <summary>
    /// What a scheduled job does; stored as its number.
    /// </summary>
    public enum ExecutionType
    {
        BatchFile,
        FileSql,
        ReportToMail,
        ReportToFolder
    }

    /// <summary>
    /// Which report a report job renders; stored as its number.
    /// </summary>
    public enum ExportReportType
    {
        None,
        Advanced,
        Department,
        DepartmentExtended,
        SupplierExtended,
        Vat,
        Item,
        CashBarrier
    }

    /// <summary>
    /// Kind of a document; stored as its number. Sale documents feed the sale statistics,
    /// Purchase documents the purchase ones.
    /// </summary>
    public enum DocumentType
    {
        Sale,
        Purchase,
        CDL_ExpiredInvoice
    }

    /// <summary>
    /// Statistic computed by IDbDocuments.GetStatistics.
    /// </summary>
    public enum StatisticType
    {
        Departments,
        DepartmentsExtended,
        SuppliersExtended,
        Vats,
        Items,
        CashBarrier
    }
}
