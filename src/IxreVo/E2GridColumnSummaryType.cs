namespace IxreVo
{
    /// <summary>
    /// Specifies how data in this column is summarized in totals rows.
    /// </summary>
    public enum E2GridColumnSummaryType
    {
        /// <summary>
        /// Displays the average value of displayed column records.
        /// </summary>
        Average,
        /// <summary>
        /// Displays the total of values in displayed records.
        /// </summary>
        Sum,
        /// <summary>
        /// Displays the lowest value in displayed records.
        /// </summary>
        Minimum,
        /// <summary>
        /// Displays the highest value in displayed records.
        /// </summary>
        Maximum,
        /// <summary>
        /// Displays the number of values in displayed records.
        /// </summary>
        Count,
        /// <summary>
        /// Displays the value supplied by the DataGridView's Custom event.
        /// </summary>
        Custom,
        /// <summary>
        /// Formula has no summary text. It sits between Custom and SetupTime, so its value is 6.
        /// </summary>
        Formula,
        /// <summary>
        /// Calculates the total setup time.
        /// </summary>
        SetupTime,
        /// <summary>
        /// Calculates the total cycle time.
        /// </summary>
        CycleTime,
        /// <summary>
        /// Displays setup time as a percent of all times.
        /// </summary>
        SetupUnit,
        /// <summary>
        /// Displays the cycle time as a percent of all times.
        /// </summary>
        CycleUnit,
        /// <summary>
        /// No summary type was specified.
        /// </summary>
        None
    }
}
