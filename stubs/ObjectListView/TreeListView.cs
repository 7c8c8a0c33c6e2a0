// Stand-in for the ObjectListView library's TreeListView (namespace BrightIdeasSoftware), which is
// not served here: a list whose rows are the roots and, under each expanded branch, the children
// that ChildrenGetter gives, drawn indented with an expand box that a click toggles.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    public class TreeListView : ObjectListView
    {
        private const int Indent = 16;
        private IEnumerable roots = new ArrayList();
        private List<Branch> rowBranches = new List<Branch>();

        public delegate bool CanExpandGetterDelegate(object model);

        public delegate IEnumerable ChildrenGetterDelegate(object model);

        public TreeListView()
        {
            TreeModel = new Tree(this);
        }

        public CanExpandGetterDelegate CanExpandGetter { get; set; }

        public ChildrenGetterDelegate ChildrenGetter { get; set; }

        public Tree TreeModel { get; private set; }

        /// <summary>The top-level models; setting them rebuilds the rows, keeping what was expanded.</summary>
        public IEnumerable Roots
        {
            get { return roots; }
            set
            {
                roots = value ?? new ArrayList();
                BuildList(true);
            }
        }

        public void ExpandAll()
        {
            TreeModel.ExpandAll(roots);
            BuildList(true);
        }

        public void CollapseAll()
        {
            TreeModel.CollapseAll();
            BuildList(true);
        }

        protected override IList GetRowModels()
        {
            rowBranches = TreeModel.Flatten(roots);
            ArrayList models = new ArrayList();
            foreach (Branch branch in rowBranches)
            {
                models.Add(branch.Model);
            }
            return models;
        }

        /// <summary>
        /// Only a plus or minus box is drawn at the row's indent, with no lines joining parents to
        /// children, unlike the library's tree renderer, which draws those lines by default.
        /// </summary>
        protected override Rectangle DrawTreePart(Graphics g, int rowIndex, Rectangle cell, Color foreColor)
        {
            if (rowIndex >= rowBranches.Count)
            {
                return cell;
            }
            Branch branch = rowBranches[rowIndex];
            int x = cell.X + branch.Level * Indent;
            if (branch.CanExpand)
            {
                int middle = cell.Y + cell.Height / 2;
                using (Pen pen = new Pen(foreColor))
                {
                    g.DrawRectangle(pen, x + 4, middle - 4, 8, 8);
                    g.DrawLine(pen, x + 6, middle, x + 10, middle);
                    if (!branch.IsExpanded)
                    {
                        g.DrawLine(pen, x + 8, middle - 2, x + 8, middle + 2);
                    }
                }
            }
            return Rectangle.FromLTRB(Math.Min(x + Indent, cell.Right), cell.Y, cell.Right, cell.Bottom);
        }

        /// <summary>
        /// A branch toggles here only on a left click inside its expand box, unlike the library,
        /// which also expands and collapses the selected branch with the Right and Left arrow keys.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            ListViewHitTestInfo hit = HitTest(e.Location);
            if (e.Button == MouseButtons.Left && hit.Item != null && hit.Item.Index < rowBranches.Count)
            {
                Branch branch = rowBranches[hit.Item.Index];
                int boxLeft = TreeCellLeft + branch.Level * Indent;
                if (branch.CanExpand && e.X >= boxLeft && e.X < boxLeft + Indent)
                {
                    branch.IsExpanded = !branch.IsExpanded;
                    BuildList(true);
                }
            }
            base.OnMouseDown(e);
        }

        /// <summary>The branches of the models, found by model.</summary>
        public class Tree
        {
            private readonly TreeListView treeView;
            private Dictionary<object, Branch> branches = new Dictionary<object, Branch>();

            internal Tree(TreeListView treeView)
            {
                this.treeView = treeView;
            }

            public Branch GetBranch(object model)
            {
                Branch branch = null;
                if (model != null)
                {
                    branches.TryGetValue(model, out branch);
                }
                return branch;
            }

            /// <summary>
            /// The rows in order: each root, then the rows of its children while it is expanded.
            /// Only the models reached keep their branch, and with it their expansion.
            /// </summary>
            internal List<Branch> Flatten(IEnumerable roots)
            {
                Dictionary<object, Branch> previous = branches;
                branches = new Dictionary<object, Branch>();
                List<Branch> rows = new List<Branch>();
                foreach (object model in roots)
                {
                    Add(model, 0, previous, rows);
                }
                if (rows.Count > 0)
                {
                    rows[0].IsFirstBranch = true;
                }
                return rows;
            }

            private void Add(object model, int level, Dictionary<object, Branch> previous, List<Branch> rows)
            {
                Branch branch;
                if (!previous.TryGetValue(model, out branch) && !branches.TryGetValue(model, out branch))
                {
                    branch = new Branch(treeView, model);
                }
                branch.Level = level;
                branch.IsFirstBranch = false;
                branches[model] = branch;
                rows.Add(branch);
                if (branch.IsExpanded && branch.CanExpand)
                {
                    foreach (object child in branch.Children)
                    {
                        Add(child, level + 1, previous, rows);
                    }
                }
            }

            internal void ExpandAll(IEnumerable models)
            {
                foreach (object model in models)
                {
                    Branch branch = GetBranch(model);
                    if (branch == null)
                    {
                        branch = branches[model] = new Branch(treeView, model);
                    }
                    if (branch.CanExpand)
                    {
                        branch.IsExpanded = true;
                        ExpandAll(branch.Children);
                    }
                }
            }

            internal void CollapseAll()
            {
                foreach (Branch branch in branches.Values)
                {
                    branch.IsExpanded = false;
                }
            }
        }

        /// <summary>One model's place in the tree.</summary>
        public class Branch
        {
            private readonly TreeListView treeView;

            internal Branch(TreeListView treeView, object model)
            {
                this.treeView = treeView;
                Model = model;
            }

            /// <summary>True for the first row of the tree.</summary>
            public bool IsFirstBranch { get; set; }

            internal object Model { get; private set; }

            internal bool IsExpanded { get; set; }

            internal int Level { get; set; }

            internal bool CanExpand
            {
                get { return treeView.CanExpandGetter != null && treeView.CanExpandGetter(Model); }
            }

            internal IEnumerable Children
            {
                get { return (treeView.ChildrenGetter == null ? null : treeView.ChildrenGetter(Model)) ?? new object[0]; }
            }
        }
    }
}
