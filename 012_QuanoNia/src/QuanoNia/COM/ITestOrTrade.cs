/*
 * Lets a COM caller register account names and show a selection dialog under a given parent window
 * handle, then read the chosen option, active account and confirmation.
 */
namespace QuanoNia.COM
{
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("1B20E617-9D91-418C-8CF3-B1EF95AC2E22")]
    public interface ITestOrTrade
    {
        string ActiveAccount { get; set; }
        ETestOrTradeOption Selection { get; }
        bool Confirmation { get; }
        bool DoNotDisplayUIAgain { get; set; }
        void AddAccount(string accountName);
        void ShowSelectionUI(IntPtr parentWndHandle);
    }
}
