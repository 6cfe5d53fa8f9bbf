// Stand-in for the DOTween library (namespace DG.Tweening): nothing of it is used, only `using DG.Tweening;` must compile.
namespace DG.Tweening
{
    internal static class DOTweenPlaceholder
    {
    }
}
