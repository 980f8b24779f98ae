// Engine stand-in: the filters and sort orders of a merge block's data.
namespace NorvoZo.DocumentServer.DataShaping
{
    public enum RelationalOperator
    {
        EQUALS,
        NOT_EQUALS,
        LESS_THAN,
        GREATER_THAN,
        LESS_THAN_OR_EQUAL,
        GREATER_THAN_OR_EQUAL,
        IS_NULL,
        IS_NOT_NULL
    }

    public enum LogicalOperator
    {
        AND,
        OR
    }

    public enum SortOrder
    {
        Ascending,
        Descending
    }

    /// <summary>Keeps the rows whose column compares as given to a value.</summary>
    public class FilterInstruction
    {
        public FilterInstruction(string columnName, RelationalOperator comparisonOperator)
            : this(columnName, comparisonOperator, null, LogicalOperator.AND)
        {
        }

        public FilterInstruction(string columnName, RelationalOperator comparisonOperator, object compareTo, LogicalOperator logicalOperator)
        {
            ColumnName = columnName;
            ComparisonOperator = comparisonOperator;
            CompareTo = compareTo ?? string.Empty;
            LogicalOperator = logicalOperator;
        }

        public string ColumnName { get; }
        public RelationalOperator ComparisonOperator { get; }
        public object CompareTo { get; }
        public LogicalOperator LogicalOperator { get; }
    }

    /// <summary>Orders the rows by a column.</summary>
    public class SortingInstruction
    {
        public SortingInstruction(string orderBy)
        {
            OrderBy = orderBy;
        }

        public string OrderBy { get; }
        public SortOrder SortOrder { get; set; }
    }
}
