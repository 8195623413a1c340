using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace IxreVo
{

    /// <summary>
    /// Description of a grid to return from the network service
    /// </summary>
    [Serializable]
    public class GridDataDescription
    {
        /// <summary>
        /// The list of columns that exist in a grid
        /// </summary>
        public List<GridTable> GridTables
        {
            get;
            set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public GridDataDescription()
        {
            // Starts with an empty list so AddGridTable and GetGridTable do not meet a null list.
            GridTables = new List<GridTable>();
        }

        /// <summary>
        /// Adds a grid table to the description
        /// </summary>
        /// <param name="table">The grid table to add</param>
        public void AddGridTable(GridTable table)
        {
            GridTables.Add(table);
        }

        /// <summary>
        /// Extracts a gridTable from the grids table
        /// </summary>
        /// <param name="tableName">Table to ge tthe grid info</param>
        /// <param name="gridName">The (likely) particular grid name to select the correct grid result</param>
        /// <returns></returns>
        public GridTable GetGridTable(string tableName, string gridName)
        {
            List<GridTable> matchingTables = new List<GridTable>();
            foreach (GridTable table in GridTables)
            {
                // Table names match without case; a table with a null TableName throws here.
                if (table.TableName.Equals(tableName, StringComparison.OrdinalIgnoreCase))
                {
                    matchingTables.Add(table);
                }
            }


            // Grid names are filtered only when more than one table has the name; a single match
            // is returned whatever its grid name.
            if (matchingTables.Count > 1)
            {
                // With the USEBLANK marker, only tables whose grid name is empty are kept. A null
                // grid name differs from string.Empty, so those tables are removed.
                if (gridName == GridNames.UseTableWithEmptyGridName)
                {
                    // The loop runs backwards so that RemoveAt does not shift entries that have
                    // not been checked yet.
                    for (int i = matchingTables.Count - 1; i >= 0; i--)
                    {
                        if (matchingTables[i].GridName != string.Empty)
                        {
                            matchingTables.RemoveAt(i);
                        }
                    }
                }
                else
                {
                    for (int i = matchingTables.Count - 1; i >= 0; i--)
                    {
                        // Otherwise only grid names equal to gridName, ignoring case, are kept.
                        if (!string.Equals(matchingTables[i].GridName, gridName, StringComparison.OrdinalIgnoreCase))
                        {
                            matchingTables.RemoveAt(i);
                        }
                    }
                }
            }


            GridTable result;

            if (matchingTables.Count == 1)
            {
                result = matchingTables[0];
            }
            else if (matchingTables.Count > 1)
            {
                // Several tables with the same table and grid name are treated as an error, not
                // resolved by picking one.
                throw new Exception("More than one grid table found!");
            }
            else
            {
                // Reached when no table has the name, or when filtering removed every candidate.
                throw new Exception("Grid table '" + tableName + "' was not found for grid name '" + gridName + "'!");
            }

            return result;
        }
    }


    /// <summary>
    /// Description of a grid table to return from the network service
    /// </summary>
    [Serializable]
    public class GridTable
    {
        /// <summary>
        /// The source table name
        /// </summary>
        public string TableName { get; set; }
        
        /// <summary>
        /// The name of the particular grid
        /// </summary>
        public string GridName { get; set; }

        /// <summary>
        /// The list of grid columns
        /// </summary>
        public List<GridColumn> GridColumns { get; set; }

        public GridTable()
        {
            // A new table starts with an empty column list, not null.
            this.GridColumns = new List<GridColumn>();
        }
    }

    /// <summary>
    /// Grid Column metadata
    /// </summary>
    /// <remarks>
    /// May be a calculated column that is not actually in the database table
    /// </remarks>
    [Serializable]
    public class GridColumn
    {
        /// <summary>
        /// Binding key to the table column
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Name to display on the grid
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// Grouping key used for WORegular screen
        /// </summary>
        public string GroupKey { get; set; }

        /// <summary>
        /// Display name for the grouping
        /// </summary>
        public string GroupCaption { get; set; }

        /// <summary>
        /// The width of the column on the grid in screen pixels
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Confusingly, does not seem to determine the column type, but what the column type represents
        /// </summary>
        public E2GridColumnFormatType GridColumnFormat { get; set; }

        /// <summary>
        /// Calculated fields are in the grid, but not present in back-end query.  
        /// Therefore, they cannot be bound to, and the column width cannot be adjusted on the web screen
        /// </summary>
        public bool Calculated { get; set; }

        /// <summary>
        /// When bound to, does this column present a lookup combo
        /// </summary>
        public E2ComboType ComboType { get; set; }

        /// <summary>
        /// Formatting string
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        /// No comment describes these security and required flags; they are carried as data only.
        /// </summary>
        public bool GroupRequired { get; set; }

        public E2SecurityType GroupSecuirty { get; set; }

        public E2SecurityType SystemSecurity { get; set; }

        public bool SystemRequired { get; set; }

        /// <summary>
        /// If the bound-to field requires adding lines items on the server.
        /// </summary>
        public bool AddsLineItems { get; set; }

        /// <summary>
        /// The default None applies until the field is set.
        /// </summary>
        public E2GridColumnSummaryType ColumnSummaryType = E2GridColumnSummaryType.None;

        /// <summary>
        /// The 0-based position of the column in the grid.
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// The user-based total position of this group (0-based)
        /// </summary>
        public int GroupPosition { get; set; }
    }

    /// <summary>
    /// Known grid names
    /// </summary>
    [Serializable]
    public class GridNames
    {
        /// <summary>
        /// These names are compared with grid names ignoring case in GetGridTable.
        /// </summary>
        public const string TemplatesOnlyGrid = "GRDTEMPLATESONLY";

        public const string UltraGrid1 = "ULTRAGRID1";

        public const string StandAloneControls = "Stand_Alone_Controls";

        public const string BinLocations = "grdBinLocations";

        public const string OrderMaterial = "grdOrderMaterial";

        public const string PickListQERequirements = "grdPickListQERequirements";

        public const string PickListQEBins = "grdPickListQEBins";


        /// <summary>
        /// This pseudo-grid name signifies to use a table, regardless of what the actual grid name is in the returned set.
        /// In this case, the grid name in the returned set MUST be empty for this to return the grid table.
        /// </summary>
        public const string UseTableWithEmptyGridName = "USEBLANK";
    }
}
