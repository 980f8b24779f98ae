/*
 * Describes a parent-child table relation by its name, both table names and one column per side,
 * optionally with a tree of nested relations. The DataRelation constructor walks the child table's
 * own relations recursively, each node keeping a link to its parent so the walk can skip a
 * relation name already found among its ancestors. The other constructors and FromDictionary build
 * nodes without children. Describe renders the relation as a one-line summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorvoZo.DocumentServer;
using NorvoZo.DocumentServer.DataShaping;
using System.Reflection;
using System.Data;

namespace App.Overlays
{
    internal class RelationInfo
    {
        /// <summary>
        /// Set only for nodes created while walking a DataRelation tree; IsCircularReference
        /// follows it upward.
        /// </summary>
        private readonly RelationInfo _parent;
        
        public RelationInfo(string relationName, string parentTableName, string childTableName, string parentColumnName, string childColumnName)
            : this(relationName, parentTableName, childTableName, parentColumnName, childColumnName, new RelationInfo[0])
        {
        }
        
        public RelationInfo(DataRelation r)
            : this(r, null)
        {
        }
        
        private RelationInfo(DataRelation r, RelationInfo parent)
            : this(r.RelationName, r.ParentTable.TableName, r.ChildTable.TableName, r.ParentColumns[0].ColumnName, r.ChildColumns[0].ColumnName)
        {
            // _parent must be set before ToArray runs the lazy query, because IsCircularReference
            // reads it for every candidate child.
            _parent = parent;
            var children = r.ChildTable.ChildRelations.Cast<DataRelation>().Where(d => !IsCircularReference(d.RelationName)).Select(e => new RelationInfo(e, this));
            // Replaces the empty child array stored by the chained constructor.
            this.ChildRelations = children.ToArray();
        }

        public RelationInfo(NorvoZo.DocumentServer.DataSources.DataRelationInfo rel)
            : this(rel.RelationName, rel.ParentTableName, rel.ChildTableName, rel.ParentColumnName, rel.ChildColumnName)
        {
        }

        private bool IsCircularReference(string relationName)
        {
            // Only ancestors are compared, not this node's own name: if relation R's child table
            // also has R among its child relations, R appears once more beneath itself and is cut
            // off one level lower.
            if (_parent == null) return false;
            if (_parent.RelationName == relationName)
                return true;
            return _parent.IsCircularReference(relationName);
        }

        private RelationInfo(string relationName, string parentTableName, string childTableName, string parentColumnName, string childColumnName, IEnumerable<RelationInfo> children)
        {
            RelationName = relationName;
            ParentTableName = parentTableName;
            ChildTableName = childTableName;
            ParentColumnName = parentColumnName;
            ChildColumnName = childColumnName;
            ChildRelations = children.ToArray();
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public string RelationName { get; private set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public string ParentTableName { get; private set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public string ChildTableName { get; private set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public string ParentColumnName { get; private set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public string ChildColumnName { get; private set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public RelationInfo[] ChildRelations { get; private set; }
        
        public static RelationInfo FromDictionary(Dictionary<string, object> dictionary)
        {
            RelationInfo relation = null;
            try
            {
                // RelationName is optional and defaults to empty; the four table and column keys
                // are required.
                var relationName = dictionary.ContainsKey("RelationName") ? (string) dictionary["RelationName"] : "";
                var parentTableName = (string) dictionary["ParentTableName"];
                var childTableName = (string) dictionary["ChildTableName"];
                var parentColumnName = (string) dictionary["ParentColumnName"];
                var childColumnName = (string) dictionary["ChildColumnName"];
                relation = new RelationInfo(relationName, parentTableName, childTableName, parentColumnName, childColumnName);
            }
            catch { }
            // A missing required key or a non-string value ends in the empty catch, so null is
            // returned.
            return relation;
        }

        public string Describe()
        {
            // Example: parent Orders.Id and child Lines.OrderId give Orders["Id"] ->
            // Lines["OrderId"].
            return String.Format("{0}[\"{1}\"] -> {2}[\"{3}\"]", ParentTableName, ParentColumnName, ChildTableName, ChildColumnName);
        }
    }
}
