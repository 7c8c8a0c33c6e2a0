/*
 * Wraps a details-mode ListView so that any thread can add columns and rows, delete and clear
 * rows, read counts and selections, and set options. Each public method that touches the control
 * checks InvokeRequired. Off the UI thread, it calls itself again on the control's thread through
 * a private delegate with a matching signature, and does the plain ListView work there. Column
 * adds, DeleteRow, Clear and SetFullRowSelect are queued with BeginInvoke and return at once. Row
 * and subitem adds, SetSorting and the getters that read the control wait for the UI thread. Every
 * row add first calls CheckNumberOfRows, which caps the list using _maxNumberOfRows.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

public partial class AsyncListView : ListView
{
    public AsyncListView()
    {
        // Details is the view that lays out the column headers and the subitems that the row
        // methods add as a grid.
        View = View.Details;
        // Default cap used by CheckNumberOfRows; SetMaxNumberOfRows can replace it at any time.
        _maxNumberOfRows = 10000;
        this.SelectedIndexChanged += new  EventHandler(AsyncListView_SelectedIndexChanged);
    }

    /// <summary>
    /// Off the UI thread, the call is queued and returns before the columns exist. Calls queued or
    /// invoked later from the same thread run after it, because the control runs marshaled calls in
    /// posting order.
    /// </summary>
    public void AddColumns(ColumnHeader col1, ColumnHeader col2, ColumnHeader col3, ColumnHeader col4, ColumnHeader col5)
    {
        if (this.InvokeRequired)
        {
            AddColumns5Delegate d = new AddColumns5Delegate(AddColumns);
            // new[] infers a ColumnHeader array, which array covariance lets pass as the object
            // array BeginInvoke spreads over the delegate's parameters, one element each.
            Object[] parameters = new[] { col1, col2, col3, col4, col5 };

            this.BeginInvoke(d, parameters);
        }
        else
        {
            // Columns are appended in argument order, so col1 ends up leftmost among the new
            // columns.
            this.Columns.Add(col1);
            this.Columns.Add(col2);
            this.Columns.Add(col3);
            this.Columns.Add(col4);
            this.Columns.Add(col5);
        }
    }  

    /// <summary>
    /// Same pattern as the five-header overload, for four headers.
    /// </summary>
    public void AddColumns(ColumnHeader col1, ColumnHeader col2, ColumnHeader col3, ColumnHeader col4)
    {
        if (this.InvokeRequired)
        {
            AddColumns4Delegate d = new AddColumns4Delegate(AddColumns);
            Object[] parameters = new[] { col1, col2, col3, col4 };

            this.BeginInvoke(d, parameters);
        }
        else
        {
            this.Columns.Add(col1);
            this.Columns.Add(col2);
            this.Columns.Add(col3);
            this.Columns.Add(col4);
        }
    }  

    public void AddColumns(ColumnHeader col1, ColumnHeader col2, ColumnHeader col3)
    {
        if (this.InvokeRequired)
        {
            AddColumns3Delegate d = new AddColumns3Delegate(AddColumns);
            Object[] parameters = new[] { col1, col2, col3};

            this.BeginInvoke(d, parameters);
        }
        else
        {
            this.Columns.Add(col1);
            this.Columns.Add(col2);
            this.Columns.Add(col3);
        }
    }      

    public void AddColumns(ColumnHeader col1, ColumnHeader col2)
    {
        if (this.InvokeRequired)
        {
            AddColumns2Delegate d = new AddColumns2Delegate(AddColumns);
            Object[] parameters = new[] { col1, col2 };

            this.BeginInvoke(d, parameters);
        }
        else
        {
            this.Columns.Add(col1);
            this.Columns.Add(col2);
        }
    }      
    
    public void AddColumns(ColumnHeader col1)
    {
        if (this.InvokeRequired)
        {
            AddColumns1Delegate d = new AddColumns1Delegate(AddColumns);
            Object[] parameters = new[] { col1 };

            this.BeginInvoke(d, parameters);
        }
        else
        {
            this.Columns.Add(col1);
        }        
    }     

    /// <summary>
    /// Each string becomes one header text, in list order. An empty list adds nothing. A null list
    /// throws at the foreach, which off the UI thread happens inside the queued call rather than in
    /// the caller.
    /// </summary>
    public void AddColumns(List<string> columns)
    {
        if (this.InvokeRequired)
        {
            AddColumnsListDelegate d = new AddColumnsListDelegate(AddColumns);
            // The list is wrapped in a one-element array so that it reaches the delegate as its
            // single argument.
            Object[] parameters = new[] { columns };

            this.BeginInvoke(d, parameters);
        }
        else
        {
            foreach (string item in columns)
            {
                this.Columns.Add(item);
            }
        }        
    }     

    /// <summary>
    /// String overloads mirror the ColumnHeader ones; Columns.Add(string) creates a header carrying
    /// that text.
    /// </summary>
    public void AddColumns(string col1, string col2, string col3, string col4, string col5)
    {
        if (this.InvokeRequired)
        {
            AddColumnsString5Delegate d = new AddColumnsString5Delegate(AddColumns);
            Object[] parameters = new[] { col1, col2, col3, col4, col5 };

            this.BeginInvoke(d, parameters);
        }
        else
        {
            this.Columns.Add(col1);
            this.Columns.Add(col2);
            this.Columns.Add(col3);
            this.Columns.Add(col4);
            this.Columns.Add(col5);
        }
    }    

    public void AddColumns(string col1, string col2, string col3, string col4)
    {
        if (this.InvokeRequired)
        {
            AddColumnsString4Delegate d = new AddColumnsString4Delegate(AddColumns);
            Object[] parameters = new[] { col1, col2, col3, col4 };

            this.BeginInvoke(d, parameters);
        }
        else
        {
            this.Columns.Add(col1);
            this.Columns.Add(col2);
            this.Columns.Add(col3);
            this.Columns.Add(col4);
        }
    }  

    public void AddColumns(string col1, string col2, string col3 )
    {
        if (this.InvokeRequired)
        {
            AddColumnsString3Delegate d = new AddColumnsString3Delegate(AddColumns);
            Object[] parameters = new[] { col1, col2, col3 };

            this.BeginInvoke(d, parameters);
        }
        else
        {
            this.Columns.Add(col1);
            this.Columns.Add(col2);
            this.Columns.Add(col3);
        }
    }  

    public void AddColumns(string col1, string col2)
    {
        if (this.InvokeRequired)
        {
            AddColumnsString2Delegate d = new AddColumnsString2Delegate(AddColumns);
            Object[] parameters = new[] { col1, col2};

            this.BeginInvoke(d, parameters);
        }
        else
        {
            this.Columns.Add(col1);
            this.Columns.Add(col2);
        }
    }      
    
    public void AddColumns(string col1)
    {
        if (this.InvokeRequired)
        {
            AddColumnsString1Delegate d = new AddColumnsString1Delegate(AddColumns);
            Object[] parameters = new[] { col1 };

            this.BeginInvoke(d, parameters);
        }
        else
        {
            this.Columns.Add(col1);
        }
    }      

    /// <summary>
    /// Removes at most one row, the one at index 0, and only when the count already exceeds the
    /// cap. With the default 10000, a list at 10000 rows grows to 10001 on the next add; from then
    /// on, each add drops row 0 first, so the count stays at 10001. Lowering the cap below the
    /// current count shrinks the list by one row per add, not at once. A cap of 0 keeps one row. A
    /// negative cap makes RemoveAt(0) throw on an empty list.
    /// </summary>
    private void CheckNumberOfRows()
    {
        if (Items.Count > _maxNumberOfRows)
        {
            Items.RemoveAt(0);
        }
    }  

    /// <summary>
    /// Invoke blocks until the UI thread has built the row, so off-thread callers get the real item
    /// back. cells[0] becomes the row text and each later entry one subitem in order: for example,
    /// ["a","b","c"] gives a row with text a and subitems b and c. An empty list returns null.
    /// </summary>
    public ListViewItem AddRow(List<string> cells)
    {
        int i;
        ListViewItem row = null;

        if (this.InvokeRequired)
        {
            AddRowListDelegate d = new AddRowListDelegate(AddRow);
            Object[] parameters = new[] { cells };

            row = (ListViewItem)this.Invoke(d, parameters);

            return row;
        }
        else
        {
            // Trimming happens even when cells is empty and no row is added.
            CheckNumberOfRows();

            // Checking the count first keeps cells[0] from being read on an empty list, which
            // would throw.
            int itemsCount = cells.Count;
            if (itemsCount > 0)
            {
                row = this.Items.Add(cells[0]);

                for (i = 1; i < itemsCount; i++)
                    row.SubItems.Add(cells[i]);
            }

            return row;            
        }
    }    

    /// <summary>
    /// Returns true without adding anything when Row already belongs to a ListView (this one or
    /// another). Returns false once it has been appended after trimming. A null Row throws when
    /// Row.ListView is read.
    /// </summary>
    public bool AddRow(ListViewItem Row)
    {
        bool ret = false;

        if (this.InvokeRequired)
        {
            AddRowDelegate d = new AddRowDelegate(AddRow);
            Object[] parameters = new[] { Row };

            ret = (bool)this.Invoke(d, parameters);

            return ret;
        }
        else
        {
            // An item placed in a list is left where it is and reported with true, so
            // CheckNumberOfRows does not trim for a row that is never added.
            if (null != Row.ListView)
            {
                return true;
            }

            CheckNumberOfRows();

            this.Items.Add(Row);
        }

        return ret;
    }    

    /// <summary>
    /// Each string overload makes col1 the row text and the remaining arguments subitems in order,
    /// after trimming; Invoke hands the created item back to off-thread callers.
    /// </summary>
    public ListViewItem AddRow(string col1, string col2, string col3, string col4, string col5)
    {
        ListViewItem item;
        if (this.InvokeRequired)
        {
            AddRow5Delegate d = new AddRow5Delegate(AddRow);
            Object[] parameters = new[] { col1, col2, col3, col4, col5};

            item = (ListViewItem)this.Invoke(d, parameters);
        }
        else
        {
            CheckNumberOfRows();
            
            item = this.Items.Add(col1);
            item.SubItems.Add(col2);
            item.SubItems.Add(col3);
            item.SubItems.Add(col4);
            item.SubItems.Add(col5);
        }

        return item;
    }   

    public ListViewItem AddRow(string col1, string col2, string col3, string col4)
    {
        ListViewItem item;
        if (this.InvokeRequired)
        {
            AddRow4Delegate d = new AddRow4Delegate(AddRow);
            Object[] parameters = new[] { col1, col2, col3, col4 };

            item = (ListViewItem)this.Invoke(d, parameters);
        }
        else
        {
            CheckNumberOfRows();

            item = this.Items.Add(col1);
            item.SubItems.Add(col2);
            item.SubItems.Add(col3);
            item.SubItems.Add(col4);
        }

        return item;
    }    

    public ListViewItem AddRow(string col1, string col2, string col3)
    {
        ListViewItem item;
        if (this.InvokeRequired)
        {
            AddRow3Delegate d = new AddRow3Delegate(AddRow);
            Object[] parameters = new[] { col1, col2, col3 };

            item = (ListViewItem)this.Invoke(d, parameters);
        }
        else
        {
            CheckNumberOfRows();

            item = this.Items.Add(col1);
            item.SubItems.Add(col2);
            item.SubItems.Add(col3);
        }

        return item;            
    }     

    public ListViewItem AddRow(string col1, string col2)
    {
        ListViewItem item;
        if (this.InvokeRequired)
        {
            AddRow2Delegate d = new AddRow2Delegate(AddRow);
            Object[] parameters = new[] { col1, col2 };

            item = (ListViewItem)this.Invoke(d, parameters);
        }
        else
        {
            CheckNumberOfRows();
            
            item = this.Items.Add(col1);
            item.SubItems.Add(col2);
        }

        return item;            
    }         
    
    public ListViewItem AddRow(string col1)
    {
        ListViewItem item;
        if (this.InvokeRequired)
        {
            AddRow1Delegate d = new AddRow1Delegate(AddRow);
            Object[] parameters = new[] { col1 };

            item = (ListViewItem)this.Invoke(d, parameters);
        }
        else
        {
            CheckNumberOfRows();

            item = this.Items.Add(col1);
        }

        return item;            
    }        

    /// <summary>
    /// Appends one cell after Row's existing cells, so it falls into the next column. Invoke makes
    /// an off-thread caller wait until it is added.
    /// </summary>
    public void AddSubItem(ListViewItem Row, string col)
    {
        if (this.InvokeRequired)
        {
            AddSubItemDelegate d = new AddSubItemDelegate(AddSubItem);
            // An explicit object array is needed here because an item and a string have no common
            // type for new[] to infer.
            Object[] parameters = new object[] { Row, col };

            this.Invoke(d, parameters);
        }
        else
        {
            Row.SubItems.Add(col);
        }
    }    

    /// <summary>
    /// Queued, so the index is applied when the UI thread runs the call, and rows added or trimmed
    /// by other calls in between shift which row it hits. An out-of-range index throws there, not
    /// in the caller.
    /// </summary>
    public void DeleteRow(int index)
    {
        if (this.InvokeRequired)
        {
            DeleteRowDelegate d = new DeleteRowDelegate(DeleteRow);
            // new object[] boxes the int; new[] would make an int[], which cannot stand in as an
            // object array.
            Object[] parameters = new object[] { index };

            this.BeginInvoke(d, parameters);
        }
        else
        {
            Items.RemoveAt(index);
        }
    }    

    /// <summary>
    /// BeginInvoke followed at once by EndInvoke waits for the UI thread just as Invoke does;
    /// EndInvoke returns the count as an object to unbox.
    /// </summary>
    public int RowsCount()
    {
        if (this.InvokeRequired)
        {
            RowsCountDelegate d = new RowsCountDelegate(RowsCount);

            IAsyncResult res = this.BeginInvoke(d);

            return (int)this.EndInvoke(res);
        }

        return Items.Count;
    }

    public int ColumnsCount()
    {
        if (this.InvokeRequired)
        {
            ColumnsCountDelegate d = new ColumnsCountDelegate(ColumnsCount);

            IAsyncResult res = this.BeginInvoke(d);

            return (int)this.EndInvoke(res);
        }


        return Columns.Count;
    }    

    /// <summary>
    /// Removes every row but keeps the columns; being queued, it returns before the rows are gone.
    /// </summary>
    public void Clear()
    {
        if (this.InvokeRequired)
        {
            ClearDelegate d = new ClearDelegate(Clear);

            this.BeginInvoke(d);
        }
        else
        {
            Items.Clear();
        }
    }    

    /// <summary>
    /// Invoke makes the caller wait until Sorting is set. With Ascending or Descending, index 0 is
    /// the first row in sort order, and that is the row CheckNumberOfRows drops.
    /// </summary>
    public void SetSorting(SortOrder SO)
    {
        if (this.InvokeRequired)
        {
            SetSortingDelegate d = new SetSortingDelegate(SetSorting);
            Object[] parameters = new object[] {SO};

            this.Invoke(d, parameters);
        }
        else
        {
            Sorting = SO;
        }
    }    

    /// <summary>
    /// Only fetching the collection is marshaled; reading its contents later happens on whatever
    /// thread the caller is on. The same holds for GetSelectedItems and GetItems.
    /// </summary>
    public ListView.SelectedIndexCollection GetSelectedIndices()
    {
        if (this.InvokeRequired)
        {
            SelectedIndicesDelegate d = new SelectedIndicesDelegate(GetSelectedIndices);
            
            IAsyncResult res = this.BeginInvoke(d);

            return (SelectedIndexCollection)this.EndInvoke(res);
        }

        return SelectedIndices;
    }

    public ListView.SelectedListViewItemCollection GetSelectedItems()
    {
        if (this.InvokeRequired)
        {
            SelectedItemsDelegate d = new SelectedItemsDelegate(GetSelectedItems);

            IAsyncResult res = this.BeginInvoke(d);

            return (SelectedListViewItemCollection)(this.EndInvoke(res));
        }

        return SelectedItems;
    }

    public ListView.ListViewItemCollection GetItems()
    {
        if (this.InvokeRequired)
        {
            GetItemsDelegate d = new GetItemsDelegate(GetItems);

            IAsyncResult res = this.BeginInvoke(d);

            return (ListViewItemCollection)(this.EndInvoke(res));
        }

        return Items;
    }    

    /// <summary>
    /// Queued. With FullRowSelect true, clicking any cell selects the whole row.
    /// </summary>
    public void SetFullRowSelect(bool value)
    {
        if (this.InvokeRequired)
        {
            SetFullRowSelectDelegate d = new SetFullRowSelectDelegate(SetFullRowSelect);
            Object[] parameters = new object[] { value };

            this.BeginInvoke(d, parameters);
        }
        else
        {
            FullRowSelect = value;
        }
    }

    /// <summary>
    /// Waits with Invoke, so a get after a set from the same thread runs after the queued set and
    /// sees its value.
    /// </summary>
    public bool GetFullRowSelect()
    {
        if (this.InvokeRequired)
        {
            GetFullRowSelectDelegate d = new GetFullRowSelectDelegate(GetFullRowSelect);

            return (bool)this.Invoke(d);
        }

        return FullRowSelect;
    }   

    /// <summary>
    /// Runs the base FindItemWithText on the UI thread and returns its match, or null when nothing
    /// matches.
    /// </summary>
    public ListViewItem FindItemWithTextE(string value)
    {
        ListViewItem val = null;

        if (this.InvokeRequired)
        {
            FindItemWithTextDelegate d = new FindItemWithTextDelegate(FindItemWithTextE);
            Object[] parameters = new[] { value };

            val = (ListViewItem)this.Invoke(d, parameters);
            return val;
        }
        else
        {
            val = FindItemWithText(value);
        }
        return val;
    }    

    /// <summary>
    /// The cap is read and written directly, without marshaling or range checks; CheckNumberOfRows
    /// compares against the new value on the next row add.
    /// </summary>
    public int GetMaxNumberOfRows()
    {
        return _maxNumberOfRows;
    }     

    public void SetMaxNumberOfRows(int rows)
    {
        _maxNumberOfRows = rows;
    }       

    /// <summary>
    /// Stores and returns a uint with no marshaling; nothing else in the class reads it.
    /// </summary>
    public uint GetELHandle()
    {
        return _elHandle;
    }

    public void SetELHandle(uint elHandle)
    {
        _elHandle = elHandle;
    }

    /// <summary>
    /// One private delegate per marshaled method, with a matching signature, so that Invoke or
    /// BeginInvoke can call the method again on the UI thread with the packed arguments.
    /// </summary>
    private delegate void AddColumns1Delegate(ColumnHeader col1);
    private delegate void AddColumns2Delegate(ColumnHeader col1, ColumnHeader col2);
    private delegate void AddColumns3Delegate(ColumnHeader col1, ColumnHeader col2, ColumnHeader col3);
    private delegate void AddColumns4Delegate(ColumnHeader col1, ColumnHeader col2, ColumnHeader col3, ColumnHeader col4);
    private delegate void AddColumns5Delegate(ColumnHeader col1, ColumnHeader col2, ColumnHeader col3, ColumnHeader col4, ColumnHeader col5);
    private delegate void AddColumnsListDelegate(List<string> columns);
    private delegate void AddColumnsString1Delegate(string col1);
    private delegate void AddColumnsString2Delegate(string col1, string col2);
    private delegate void AddColumnsString3Delegate(string col1, string col2, string col3);
    private delegate void AddColumnsString4Delegate(string col1, string col2, string col3, string col4);
    private delegate void AddColumnsString5Delegate(string col1, string col2, string col3, string col4, string col5);       
    private delegate ListViewItem AddRow1Delegate(string col1);
    private delegate ListViewItem AddRow2Delegate(string col1, string col2);
    private delegate ListViewItem AddRow3Delegate(string col1, string col2, string col3);
    private delegate ListViewItem AddRow4Delegate(string col1, string col2, string col3, string col4);
    private delegate ListViewItem AddRow5Delegate(string col1, string col2, string col3, string col4, string col5);
    /// <summary>
    /// Return types must match the methods exactly, because the callers cast Invoke's object result
    /// back to bool or ListViewItem.
    /// </summary>
    private delegate bool AddRowDelegate(ListViewItem Row);
    private delegate ListViewItem AddRowListDelegate(List<string>  cells);
    private delegate void AddSubItemDelegate(ListViewItem Row, String col);
    private delegate void ClearDelegate();
    private delegate int ColumnsCountDelegate();
    private delegate void DeleteRowDelegate(int index);
    private delegate ListViewItem FindItemWithTextDelegate(string value);
    private delegate bool GetFullRowSelectDelegate();
    private delegate ListView.ListViewItemCollection GetItemsDelegate();
    private delegate int RowsCountDelegate();
    private delegate ListView.SelectedIndexCollection SelectedIndicesDelegate();
    private delegate ListView.SelectedListViewItemCollection SelectedItemsDelegate();
    private delegate void SetFullRowSelectDelegate(bool value);    
    private delegate void SetSortingDelegate(SortOrder SO);        

    
    private uint _elHandle;
    /// <summary>
    /// Highest row count that CheckNumberOfRows tolerates before it starts dropping row 0; set to
    /// 10000 in the constructor.
    /// </summary>
    int _maxNumberOfRows;
}
