/*
 * Turns a property dictionary sent by the client into lists of filter and sort instructions for
 * data shaping. The constructor walks the optional Filters and SortingInstructions arrays and
 * hands each element to a helper, which reads its fields and builds one instruction. The two
 * public properties then return copies of those lists.
 */
using System.Collections.Generic;
using System.Linq;
using NorvoZo.DocumentServer.DataShaping;
using NorvoZo.Web.Server.Process;

namespace ClientDialogs
{
    internal class FilterAndSortInfo
    {
        // filters
        private readonly List<FilterInstruction> filters =
            new List<FilterInstruction>();
        // sort info
        private readonly List<SortingInstruction> sortInfos =
            new List<SortingInstruction>();

        /// <summary>
        /// Both keys are optional, and a missing key leaves its list empty. A present value that is
        /// not an object array, or that holds an element which is not a string-keyed dictionary,
        /// throws out of the constructor.
        /// </summary>
        public FilterAndSortInfo(Dictionary<string, object> props)
        {
            // make filters from props.
            if(props.ContainsKey("Filters"))
            {
                var filterInfos = (object[])props["Filters"];
                foreach(var filterInfo in filterInfos.Cast<Dictionary<string, object>>())
                {
                    // A helper that fails returns null, and that null is still added to the list.
                    this.filters.Add(GetFilterInstruction(filterInfo));
                }
            }

            // make sort infos from props.
            if(props.ContainsKey("SortingInstructions"))
            {
                var sortInfos = (object[])props["SortingInstructions"];
                foreach(var sortInfo in sortInfos.Cast<Dictionary<string, object>>())
                {
                    this.sortInfos.Add(GetSortingInstruction(sortInfo));
                }
            }
        }

        private SortingInstruction GetSortingInstruction(Dictionary<string, object> properties)
        {
            SortingInstruction result = null;

            try
            {
                // The instruction is created before sortOrder is read. An entry with orderBy but a
                // missing or unparsable sortOrder still yields an instruction, keeping whatever
                // SortOrder its constructor set. A missing orderBy yields null.
                var name = (string)properties["orderBy"];
                result = new SortingInstruction(name);

                var sortOrder = (string)properties["sortOrder"];
                result.SortOrder = sortOrder.ToEnumValue<SortOrder>(true);
            }
            catch { }

            return result;
        }

        private FilterInstruction GetFilterInstruction(Dictionary<string, object> properties)
        {
            FilterInstruction result = null;

            try
            {
                // All four fields are read before the branch. A filter that lacks relOp, logOp,
                // columnName or compareTo therefore returns null, even when its operator would not
                // use that field.
                var relOp = ((string)properties["relOp"]).ToEnumValue<RelationalOperator>(false);
                var logOp = ((string)properties["logOp"]).ToEnumValue<LogicalOperator>(false);

                var columnName = (string)properties["columnName"];
                var compareTo = (string)properties["compareTo"];

                // IS_NULL and IS_NOT_NULL compare against no value, so compareTo and logOp are
                // left out of this constructor.
                if(relOp == RelationalOperator.IS_NULL ||
                   relOp == RelationalOperator.IS_NOT_NULL)
                {
                    result = new FilterInstruction(columnName, relOp);
                }
                else
                {
                    result = new FilterInstruction(columnName,
                                                   relOp,
                                                   compareTo,
                                                   logOp);
                }
            }
            catch { }

            return result;
        }

        public FilterInstruction[] Filters
        {
            // ToArray builds a new array on each call, so callers cannot change the stored list
            // through it.
            get { return this.filters.ToArray(); }
        }

        public SortingInstruction[] SortingInstructions
        {
            get { return sortInfos.ToArray(); }
        }
    }
}
