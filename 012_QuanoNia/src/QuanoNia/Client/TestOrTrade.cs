/*
 * Wraps one TestOrTradeUI for COM callers, and every property reads or writes that object.
 * Accounts are added through AddAccount before ShowSelectionUI passes the parent window handle and
 * shows the chooser. The caller then reads Selection and Confirmation back from the same object.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using BelnoVio;
using QuanoNia.COM;

namespace QuanoNia.Client
{
    /// <summary>
    /// COM-creatable test-or-trade chooser; the platform fills in the accounts, shows the window
    /// over its own and reads back the choices, all kept by BelnoVio's TestOrTradeUI.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), Guid("F5BC5607-7DCE-4545-BE8A-045CB9EC150E")]
    public class TestOrTrade : ITestOrTrade
    {
        /// <summary>
        /// Accounts starts as an empty list so AddAccount can append to it straight away.
        /// </summary>
        private TestOrTradeUI ui = new TestOrTradeUI { Accounts = new List<String>() };

        public string ActiveAccount
        {
            get { return ui.ActiveAccount; }
            set { ui.ActiveAccount = value; }
        }

        public ETestOrTradeOption Selection
        {
            // Any UI option other than Trade maps to Test.
            get { return ui.Selection == TestOrTradeUI.UIOption.Trade ? ETestOrTradeOption.Trade : ETestOrTradeOption.Test; }
        }

        public bool Confirmation
        {
            get { return ui.Confirmation; }
        }

        public bool DoNotDisplayUIAgain
        {
            get { return ui.DoNotDisplayUIAgain; }
            set { ui.DoNotDisplayUIAgain = value; }
        }

        public void AddAccount(string accountName)
        {
            ui.Accounts.Add(accountName);
        }

        public void ShowSelectionUI(IntPtr parentWndHandle)
        {
            // The handle is stored on ui before the call, since ui.ShowSelectionUI takes no
            // arguments.
            ui.ParentWndHandle = parentWndHandle;
            ui.ShowSelectionUI();
        }
    }
}
