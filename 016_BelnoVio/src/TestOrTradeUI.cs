/*
 * Shows a modal AutoTradingWindow over a native parent window and returns the user's choices
 * through its own properties. The caller sets a non-null Accounts list, ActiveAccount and
 * ParentWndHandle, calls ShowSelectionUI, then reads Selection, ActiveAccount, Confirmation and
 * DoNotDisplayUIAgain.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Collections.Generic;


namespace BelnoVio
{
    public class TestOrTradeUI
    {
        public enum UIOption { Test, Trade };
           
        public  String ActiveAccount
        {
            get;
            set;
        }

        public TestOrTradeUI.UIOption Selection
        {
            get;
            set;
        }

        public bool Confirmation
        {
            get;
            set;
        }

        public bool DoNotDisplayUIAgain
        {
             get;
            set;
        }
        
        public IntPtr ParentWndHandle
        {
            get;
            set;
        }
       
        public List<String> Accounts
        {
            set;
            get;
        }

    
        public void ShowSelectionUI()
        {
            
            AutoTradingWindow tradingWnd = new AutoTradingWindow();

            // The interop helper sets a native window handle as the owner of the WPF window, so
            // the dialog stays tied to that parent.
            WindowInteropHelper wih = new WindowInteropHelper(tradingWnd);
            wih.Owner = ParentWndHandle;

            foreach(String act in  Accounts)
            {
                tradingWnd.AddAccount(act);
            }
            // The accounts are added first, so the caller's ActiveAccount can be preselected among
            // them.
            tradingWnd.SelectAccount(this.ActiveAccount);
            // ShowDialog blocks until the window closes, so the values copied below are the user's
            // final choices.
            tradingWnd.ShowDialog();

            
            this.Selection = tradingWnd.Selection;
            this.ActiveAccount =  tradingWnd.GetSelectedAccount();
            this.Confirmation =  tradingWnd.GetConfirmation();
            this.DoNotDisplayUIAgain = tradingWnd.GetDoNotDisplayAgain();

        }

    }
}
