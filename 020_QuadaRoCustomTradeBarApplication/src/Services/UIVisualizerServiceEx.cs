/*
 * Declares an empty service interface and exports an empty class for it through MEFedMVVM, so view
 * models can import it by that interface.
 */
namespace QuadaRo.CustomTradeBar.Applications.Services.Interfaces
{
    public interface IUIVisualizerServiceEx
    {
    }
}

namespace QuadaRo.CustomTradeBar.Applications.Services
{
    using MEFedMVVM.ViewModelLocator;
    using QuadaRo.CustomTradeBar.Applications.Services.Interfaces;

    [ExportService(ServiceType.Both, typeof(IUIVisualizerServiceEx))]
    public class UIVisualizerServiceEx : IUIVisualizerServiceEx
    {
    }
}
