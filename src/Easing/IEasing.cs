/*
 * Implementations turn a time within a duration into a value between a start and an end value.
 */
namespace Mellero.Engine.Easing
{
    /// <summary>
    /// イージングの計算
    /// </summary>
    public interface IEasing
    {
        float GetResult(float time, float duration, float startValue, float endValue);
    }
}
