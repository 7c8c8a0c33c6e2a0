/// <summary>
/// Keeps the CZentaVexWnd pointer given at construction; the only public constructor requires it.
/// </summary>
internal class CallbackWrapper
{
	private unsafe CZentaVexWnd* _CustomTradeWnd;

	private CallbackWrapper()
	{
	}

	public unsafe CallbackWrapper(CZentaVexWnd* CustomTradeWnd)
	{
		_CustomTradeWnd = CustomTradeWnd;
	}
}
