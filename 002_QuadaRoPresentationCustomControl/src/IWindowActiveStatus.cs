/*
 * Declares one parameterless boolean query for implementers to answer; no implementation here.
 */
namespace QuadaRo.Presentation.CustomControls.Utilities
{
    public interface IWindowActiveStatus
    {
        bool IsWindowActive();
    }
}
