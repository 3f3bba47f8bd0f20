using Microsoft.Xna.Framework;
using System;

namespace Mellero.Engine.Easing
{

    /// <summary>
    /// イージングを計算するクラス
    /// </summary>
    public class EasingFunction
    {

        /// <summary>
        /// 指定値にイージングをかける 
        /// </summary>
        /// <param name="easing">IEasing</param>
        /// <param name="time">開始からの時間</param>
        /// <param name="duration">トータル時間</param>
        /// <param name="startValue">初期値</param>
        /// <param name="endValue">終了値</param>
        /// <returns>イージング系で計算した結果</returns>
        public static int GetEasingResult(IEasing easing, float time, float duration, int startValue, int endValue)
        {
            // The cast truncates toward zero, so 2.7 becomes 2 and -2.7 becomes -2.
            return (int)easing.GetResult(time, duration, startValue, endValue);
        }

        /// <summary>
        /// 指定値にイージングをかける 
        /// </summary>
        /// <param name="easing">IEasing</param>
        /// <param name="time">開始からの時間</param>
        /// <param name="duration">トータル時間</param>
        /// <param name="startValue">初期値</param>
        /// <param name="endValue">終了値</param>
        /// <returns>イージング系で計算した結果</returns>
        public static float GetEasingResult(IEasing easing, float time, float duration, float startValue, float endValue)
        {
            return easing.GetResult(time, duration, startValue, endValue);
        }

        /// <summary>
        /// 指定値にイージングをかける 
        /// </summary>
        /// <param name="easing">IEasing</param>
        /// <param name="time">開始からの時間</param>
        /// <param name="duration">トータル時間</param>
        /// <param name="startValue">初期値</param>
        /// <param name="endValue">終了値</param>
        /// <returns>イージング系で計算した結果</returns>
        public static Vector2 GetEasingResult(IEasing easing, float time, float duration, Vector2 startValue, Vector2 endValue)
        {
            // Each axis is eased separately with the same time.
            float x = easing.GetResult(time, duration, startValue.X, endValue.X);
            float y = easing.GetResult(time, duration, startValue.Y, endValue.Y);
            return new Vector2(x, y);
        }
    }

    /// <summary>
    /// 直線 
    /// http://easings.net/ja#linear
    /// </summary>
	public class Linear : IEasing
    {
        /// <summary>
        /// 計算 
        /// </summary>
        /// <param name="time">開始からの時間</param>
        /// <param name="duration">トータル時間</param>
        /// <param name="startValue">初期値</param>
        /// <param name="endValue">終了値</param>
        /// <returns>イージング系で計算した結果</returns>
        public float GetResult(float time, float duration, float startValue, float endValue)
        {
            // Time is not clamped, so times past duration extrapolate: 0→100 at time 1.5 of 1
            // gives 150. Duration must be non-zero.
            time = time / duration;	// 0.0から1.0に正規化

            return (endValue - startValue) * time + startValue;
        }
    }

    /// <summary>
    /// 徐々に加速 
    /// http://easings.net/ja#easeInSine
    /// </summary>
    class EaseInSine : IEasing
    {
        /// <summary>
        /// 計算 
        /// </summary>
        /// <param name="time">開始からの時間</param>
        /// <param name="duration">トータル時間</param>
        /// <param name="startValue">初期値</param>
        /// <param name="endValue">終了値</param>
        /// <returns>イージング系で計算した結果</returns>
        public float GetResult(float time, float duration, float startValue, float endValue)
        {
            // From here on, endValue holds the change rather than the target. At time 0, cos 1
            // gives startValue; at duration, cos(π/2) ≈ 0 gives the target.
            endValue -= startValue;

            return -endValue * (float)Math.Cos(time * (Math.PI / 2) / duration) + startValue + endValue;
        }
    }

    /// <summary>
    /// 徐々に減速 
    /// http://easings.net/ja#easeOutSine
    /// </summary>
    class EaseOutSine : IEasing
    {
        /// <summary>
        /// 計算 
        /// </summary>
        /// <param name="time">開始からの時間</param>
        /// <param name="duration">トータル時間</param>
        /// <param name="startValue">初期値</param>
        /// <param name="endValue">終了値</param>
        /// <returns>イージング系で計算した結果</returns>
        public float GetResult(float time, float duration, float startValue, float endValue)
        {
            endValue -= startValue;

            // At halfway, sin(π/4) ≈ 0.707, so 71% of the change is applied.
            return endValue * (float)Math.Sin(time * (Math.PI / 2) / duration) + startValue;
        }
    }

    /// <summary>
    /// 徐々に加速して徐々に減速 
    /// http://easings.net/ja#easeInOutSine
    /// </summary>
    class EaseInOutSine : IEasing
    {
        /// <summary>
        /// 計算 
        /// </summary>
        /// <param name="time">開始からの時間</param>
        /// <param name="duration">トータル時間</param>
        /// <param name="startValue">初期値</param>
        /// <param name="endValue">終了値</param>
        /// <returns>イージング系で計算した結果</returns>
        public float GetResult(float time, float duration, float startValue, float endValue)
        {
            endValue -= startValue;

            // cos(0) − 1 is 0 at the start, and cos(π) − 1 is −2 at the end, giving the full
            // change.
            return -endValue * 0.5f * ((float)Math.Cos(time * Math.PI / duration) - 1) + startValue;
        }
    }

    /// <summary>
    /// 徐々に加速 
    /// http://easings.net/ja#easeInQuad
    /// </summary>
    class EaseInQuad : IEasing
    {
        /// <summary>
        /// 計算 
        /// </summary>
        /// <param name="time">開始からの時間</param>
        /// <param name="duration">トータル時間</param>
        /// <param name="startValue">初期値</param>
        /// <param name="endValue">終了値</param>
        /// <returns>イージング系で計算した結果</returns>
        public float GetResult(float time, float duration, float startValue, float endValue)
        {
            endValue -= startValue;

            time = time / duration;

            // At halfway, 0.5² gives 25% of the change.
            return endValue * time * time + startValue;
        }
    }

    /// <summary>
    /// 徐々に減速 
    /// http://easings.net/ja#easeOutQuad
    /// </summary>
    class EaseOutQuad : IEasing
    {
        /// <summary>
        /// 計算 
        /// </summary>
        /// <param name="time">開始からの時間</param>
        /// <param name="duration">トータル時間</param>
        /// <param name="startValue">初期値</param>
        /// <param name="endValue">終了値</param>
        /// <returns>イージング系で計算した結果</returns>
        public float GetResult(float time, float duration, float startValue, float endValue)
        {
            endValue -= startValue;

            time = time / duration;

            // −t(t − 2) equals 2t − t². At halfway this is 0.75.
            return -endValue * time * (time - 2) + startValue;
        }
    }

    /// <summary>
    /// 徐々に加速して徐々に減速 
    /// http://easings.net/ja#easeInOutQuad
    /// </summary>
    class EaseInOutQuad : IEasing
    {
        /// <summary>
        /// 計算 
        /// </summary>
        /// <param name="time">開始からの時間</param>
        /// <param name="duration">トータル時間</param>
        /// <param name="startValue">初期値</param>
        /// <param name="endValue">終了値</param>
        /// <returns>イージング系で計算した結果</returns>
        public float GetResult(float time, float duration, float startValue, float endValue)
        {
            endValue -= startValue;
            // Time now runs 0 to 2. The first half rises along a quadratic to half the change at
            // 1.
            time /= duration * 0.5f;

            if (time < 1)
            {
                return endValue * 0.5f * time * time + startValue;
            }

            time--;
            // After the decrement, t(t − 2) − 1 goes from −1 (half the change) to −2 (the full
            // change).
            return -endValue * 0.5f * (time * (time - 2) - 1) + startValue;
        }
    }

    /// <summary>
    /// 徐々に加速 
    /// http://easings.net/ja#easeInCubic
    /// </summary>
    class EaseInCubic : IEasing
    {
        /// <summary>
        /// 計算 
        /// </summary>
        /// <param name="time">開始からの時間</param>
        /// <param name="duration">トータル時間</param>
        /// <param name="startValue">初期値</param>
        /// <param name="endValue">終了値</param>
        /// <returns>イージング系で計算した結果</returns>
        public float GetResult(float time, float duration, float startValue, float endValue)
        {
            endValue -= startValue;

            time = time / duration;
            // At halfway, 0.5³ gives 12.5% of the change.
            return endValue * time * time * time + startValue;
        }
    }

    /// <summary>
    /// 徐々に減速 
    /// http://easings.net/ja#easeOutCubic
    /// </summary>
    class EaseOutCubic : IEasing
    {
        /// <summary>
        /// 計算 
        /// </summary>
        /// <param name="time">開始からの時間</param>
        /// <param name="duration">トータル時間</param>
        /// <param name="startValue">初期値</param>
        /// <param name="endValue">終了値</param>
        /// <returns>イージング系で計算した結果</returns>
        public float GetResult(float time, float duration, float startValue, float endValue)
        {
            endValue -= startValue;

            // Shifting time to the range −1 to 0 makes the start 0. At halfway, −0.125 + 1 gives
            // 87.5%.
            time = time / duration - 1;

            return endValue * (time * time * time + 1) + startValue;
        }
    }

    /// <summary>
    /// 徐々に加速して徐々に減速 
    /// http://easings.net/ja#easeInOutCubic
    /// </summary>
    class EaseInOutCubic : IEasing
    {
        /// <summary>
        /// 計算 
        /// </summary>
        /// <param name="time">開始からの時間</param>
        /// <param name="duration">トータル時間</param>
        /// <param name="startValue">初期値</param>
        /// <param name="endValue">終了値</param>
        /// <returns>イージング系で計算した結果</returns>
        public float GetResult(float time, float duration, float startValue, float endValue)
        {
            endValue -= startValue;

            time /= duration * 0.5f;

            if (time < 1)
            {
                return endValue * 0.5f * time * time * time + startValue;
            }

            // The second half is shifted to the range −1 to 0, so time 2 lands exactly on the
            // target.
            time -= 2;

            return endValue / 2 * (time * time * time + 2) + startValue;
        }
    }

    /// <summary>
    /// 徐々に加速 
    /// http://easings.net/ja#easeInQuart
    /// </summary>
    class EaseInQuart : IEasing
    {
        /// <summary>
        /// 計算 
        /// </summary>
        /// <param name="time">開始からの時間</param>
        /// <param name="duration">トータル時間</param>
        /// <param name="startValue">初期値</param>
        /// <param name="endValue">終了値</param>
        /// <returns>イージング系で計算した結果</returns>
        public float GetResult(float time, float duration, float startValue, float endValue)
        {
            endValue -= startValue;

            time = time / duration;

            // At halfway, 0.5⁴ gives 6.25% of the change.
            return endValue * time * time * time * time + startValue;
        }
    }

    /// <summary>
    /// 徐々に減速 
    /// http://easings.net/ja#easeOutQuart
    /// </summary>
    class EaseOutQuart : IEasing
    {
        /// <summary>
        /// 計算 
        /// </summary>
        /// <param name="time">開始からの時間</param>
        /// <param name="duration">トータル時間</param>
        /// <param name="startValue">初期値</param>
        /// <param name="endValue">終了値</param>
        /// <returns>イージング系で計算した結果</returns>
        public float GetResult(float time, float duration, float startValue, float endValue)
        {
            endValue -= startValue;

            time = time / duration - 1;

            // With t from −1 to 0, −(t⁴ − 1) at halfway is 1 − 0.0625 = 93.75%.
            return -endValue * (time * time * time * time - 1) + startValue;
        }
    }

    /// <summary>
    /// 徐々に加速して徐々に減速 
    /// http://easings.net/ja#easeInOutQuart
    /// </summary>
    class EaseInOutQuart : IEasing
    {
        /// <summary>
        /// 計算 
        /// </summary>
        /// <param name="time">開始からの時間</param>
        /// <param name="duration">トータル時間</param>
        /// <param name="startValue">初期値</param>
        /// <param name="endValue">終了値</param>
        /// <returns>イージング系で計算した結果</returns>
        public float GetResult(float time, float duration, float startValue, float endValue)
        {
            endValue -= startValue;

            time /= duration * 0.5f;

            if (time < 1)
            {
                return endValue * 0.5f * time * time * time * time + startValue;
            }

            time -= 2;

            // t⁴ − 2 goes from −1 to −2, so the second half runs from half the change to the full
            // change.
            return -endValue / 2 * (time * time * time * time - 2) + startValue;
        }
    }
}
