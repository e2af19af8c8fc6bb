/*
 * Computes a value between a start and an end for a progress value t, shaped by one of several
 * curves: back, bounce, circ, cubic, expo, quad, quart, quint and sine, each in in, out and in-out
 * forms, plus plain linear and spherical interpolation. Each float curve turns end into the change
 * (end minus start), scales a function of t by that change and adds start back, so for most curves
 * t = 0 gives start and t = 1 gives end. The Vector2, Vector3, Vector4 and Color overloads call
 * the float version once per component, passing the same t to each. All members are static, keep
 * no state and never clamp t.
 */
using UnityEngine;


/// <summary>
/// Because the class is generic, callers must name a type argument to reach these static members,
/// as in EaseActions&lt;Vector3&gt;.EaseInQuad. That argument only matters to the EaseFunc
/// delegate, since each overload is chosen by its own parameter types.
/// </summary>
public class EaseActions<T>
{
    /// <summary>
    /// Has the same (start, end, t) shape as the overloads, so a method group converts to it by
    /// picking the overload whose types equal T. With T = Quaternion, EaseSLerp is the only member
    /// that fits.
    /// </summary>
    public delegate T EaseFunc(T _start, T _end, float _t);

    #region back

    /// <summary>
    /// Multiplies the change by t²((s + 1)t − s), which is below zero while t is under s/(s + 1),
    /// about 0.63, and equals 1 at t = 1. Worked: start 0, end 10, t = 0.5 gives 0.25 × (1.35079 −
    /// 1.70158) × 10 ≈ −0.88, behind start.
    /// </summary>
    public static float EaseInBack(float _start, float _end, float _t)
    {
        _end -= _start;
        _t /= 1;
        // Raising s deepens the dip below start; with s = 0 the factor would reduce to a plain t³.
        float s = 1.70158f;
        return _end * _t * _t * ((s + 1) * _t - s) + _start;
    }

    /// <summary>
    /// Substitutes u = t − 1, so u runs from −1 to 0. The factor u²((s + 1)u + s) + 1 is 0 at u =
    /// −1 and 1 at u = 0, but rises above 1 in between. Worked: t = 0.8 gives u = −0.2 and 0.04 ×
    /// 1.1613 + 1 ≈ 1.046, so start 0, end 10 reaches about 10.46 before settling on 10.
    /// </summary>
    public static float EaseOutBack(float _start, float _end, float _t)
    {
        _end -= _start;
        _t -= 1;
        float s = 1.70158f;
        return _end * (_t * _t * ((s + 1) * _t + s) + 1) + _start;
    }

    /// <summary>
    /// Doubles t so each half of the input spans 0 to 1. It runs an in-back shape on the first half
    /// and an out-back shape on the second, and halves the change in both, so the two meet at start
    /// + change/2 when t = 0.5.
    /// </summary>
    public static float EaseInOutBack(float _start, float _end, float _t)
    {
        _end -= _start;
        _t /= .5f;
        float s = 1.70158f;
        if (_t < 1)
        {
            // Both branches multiply s by 1.525 before using it, giving about 2.595, a larger
            // factor than the one-sided back curves use.
            s *= (1.525f);
            return _end * .5f * (_t * _t * (((s) + 1) * _t - s)) + _start;
        }
        // Shifts the doubled t from 1..2 into −1..0. There the term u²((s + 1)u + s) is −1 at u =
        // −1 and 0 at u = 0; adding 2 and halving maps it onto 0.5..1 of the change.
        _t -= 2;
        s *= (1.525f);
        return _end * .5f * (_t * _t * (((s) + 1) * _t + s) + 2) + _start;
    }

    /// <summary>
    /// Each component is eased on its own with the same t. Every float curve here is start plus
    /// change times a factor that depends on t alone, so the result stays on the line through start
    /// and end, passing beyond either point wherever the curve overshoots.
    /// </summary>
    public static Vector4 EaseInBack(Vector4 _start, Vector4 _end, float _t)
    {
        return new Vector4(EaseInBack(_start.x, _end.x, _t), EaseInBack(_start.y, _end.y, _t), EaseInBack(_start.z, _end.z, _t), EaseInBack(_start.w, _end.w, _t));
    }
    public static Vector3 EaseInBack(Vector3 _start, Vector3 _end, float _t)
    {
        return new Vector3(EaseInBack(_start.x, _end.x, _t), EaseInBack(_start.y, _end.y, _t), EaseInBack(_start.z, _end.z, _t));
    }
    public static Vector2 EaseInBack(Vector2 _start, Vector2 _end, float _t)
    {
        return new Vector2(EaseInBack(_start.x, _end.x, _t), EaseInBack(_start.y, _end.y, _t));
    }
    /// <summary>
    /// Channels r, g, b and a are eased separately. Because the back curve dips below start, a
    /// channel can come out below 0 or above 1, and that value is handed to the Color as computed.
    /// </summary>
    public static Color EaseInBack(Color _start, Color _end, float _t)
    {
        return new Color(EaseInBack(_start.r, _end.r, _t), EaseInBack(_start.g, _end.g, _t), EaseInBack(_start.b, _end.b, _t), EaseInBack(_start.a, _end.a, _t));
    }

    /// <summary>
    /// Per-component out-back. Near t = 0.8 each component passes its end value by about 4.6% of
    /// its own change before returning to it.
    /// </summary>
    public static Vector4 EaseOutBack(Vector4 _start, Vector4 _end, float _t)
    {
        return new Vector4(EaseOutBack(_start.x, _end.x, _t), EaseOutBack(_start.y, _end.y, _t), EaseOutBack(_start.z, _end.z, _t), EaseOutBack(_start.w, _end.w, _t));
    }
    public static Vector3 EaseOutBack(Vector3 _start, Vector3 _end, float _t)
    {
        return new Vector3(EaseOutBack(_start.x, _end.x, _t), EaseOutBack(_start.y, _end.y, _t), EaseOutBack(_start.z, _end.z, _t));
    }
    public static Vector2 EaseOutBack(Vector2 _start, Vector2 _end, float _t)
    {
        return new Vector2(EaseOutBack(_start.x, _end.x, _t), EaseOutBack(_start.y, _end.y, _t));
    }
    /// <summary>
    /// A channel heading from 0 to 1 briefly exceeds 1, reaching about 1.046 at t = 0.8.
    /// </summary>
    public static Color EaseOutBack(Color _start, Color _end, float _t)
    {
        return new Color(EaseOutBack(_start.r, _end.r, _t), EaseOutBack(_start.g, _end.g, _t), EaseOutBack(_start.b, _end.b, _t), EaseOutBack(_start.a, _end.a, _t));
    }

    /// <summary>
    /// Per-component in-out-back. Every component reaches the midpoint of its own range at t = 0.5,
    /// whatever its start and end.
    /// </summary>
    public static Vector4 EaseInOutBack(Vector4 _start, Vector4 _end, float _t)
    {
        return new Vector4(EaseInOutBack(_start.x, _end.x, _t), EaseInOutBack(_start.y, _end.y, _t), EaseInOutBack(_start.z, _end.z, _t), EaseInOutBack(_start.w, _end.w, _t));
    }
    public static Vector3 EaseInOutBack(Vector3 _start, Vector3 _end, float _t)
    {
        return new Vector3(EaseInOutBack(_start.x, _end.x, _t), EaseInOutBack(_start.y, _end.y, _t), EaseInOutBack(_start.z, _end.z, _t));
    }
    public static Vector2 EaseInOutBack(Vector2 _start, Vector2 _end, float _t)
    {
        return new Vector2(EaseInOutBack(_start.x, _end.x, _t), EaseInOutBack(_start.y, _end.y, _t));
    }
    public static Color EaseInOutBack(Color _start, Color _end, float _t)
    {
        return new Color(EaseInOutBack(_start.r, _end.r, _t), EaseInOutBack(_start.g, _end.g, _t), EaseInOutBack(_start.b, _end.b, _t), EaseInOutBack(_start.a, _end.a, _t));
    }



    #endregion


    #region bounce

    /// <summary>
    /// Builds the in-bounce by mirroring the out-bounce: it runs the out curve on 1 − t from 0 to
    /// the change and subtracts the result from the change. At t = 0 the out curve returns the full
    /// change, giving start; at t = 1 it returns 0, giving end. Passing 0 as the start makes
    /// EaseOutBounce return only the scaled curve.
    /// </summary>
    public static float EaseInBounce(float _start, float _end, float _t)
    {
        _end -= _start;
        // d is the length of the input range, so d − t runs progress backwards.
        float d = 1;
        return _end - EaseOutBounce(0, _end, d - _t) + _start;
    }

    /// <summary>
    /// Splits t at 1/2.75, 2/2.75 and 2.5/2.75 into four parabolas. The first is 7.5625t², and the
    /// other three are 7.5625(t − centre)² + floor. Since 7.5625 is 2.75², each parabola reaches
    /// exactly 1 at its right edge, and the floors 0.75, 0.9375 and 0.984375 make each later bounce
    /// smaller. Worked: t = 0.5 falls in the second piece, shifts to −0.0455 and gives 0.0156 +
    /// 0.75 ≈ 0.766 of the change.
    /// </summary>
    public static float EaseOutBounce(float _start, float _end, float _t)
    {
        _t /= 1;
        _end -= _start;
        // Any t at or above 2.5/2.75, including values past 1, lands in the last piece, whose
        // parabola keeps rising above 1 for t > 1. Negative t falls into the first piece, where t²
        // also grows.
        if (_t < (1 / 2.75f))
        {
            return _end * (7.5625f * _t * _t) + _start;
        }
        else if (_t < (2 / 2.75f))
        {
            // Centres the second parabola at 1.5/2.75, midway between its edges at 1/2.75 and
            // 2/2.75; at that centre the value bottoms out at 0.75.
            _t -= (1.5f / 2.75f);
            return _end * (7.5625f * (_t) * _t + .75f) + _start;
        }
        else if (_t < (2.5f / 2.75f))
        {
            _t -= (2.25f / 2.75f);
            return _end * (7.5625f * (_t) * _t + .9375f) + _start;
        }
        else
        {
            // The last piece spans 2.5/2.75 to 1 and is centred at 2.625/2.75. At t = 1 it gives
            // 7.5625 × (0.125/2.75)² + 0.984375 = 0.015625 + 0.984375 = 1, landing exactly on end.
            _t -= (2.625f / 2.75f);
            return _end * (7.5625f * (_t) * _t + .984375f) + _start;
        }
    }

    /// <summary>
    /// The first half plays the in-bounce on doubled t over half the change. The second half plays
    /// the out-bounce on 2t − 1 over the other half, offset by half the change. Both sub-calls get
    /// 0 as start, so they return only the curve and start is added once. At t = 0.5 the second
    /// branch runs with input 0 and returns start + change/2, which matches where the first half
    /// ends.
    /// </summary>
    public static float EaseInOutBounce(float _start, float _end, float _t)
    {
        _end -= _start;
        // d * .5 is the switch point, and t * 2 − d maps the upper half, 0.5..1, onto 0..1.
        float d = 1;
        if (_t < d * .5f) return EaseInBounce(0, _end, _t * 2) * .5f + _start;
        else return EaseOutBounce(0, _end, _t * 2 - d) * .5f + _end * .5f + _start;
    }


    /// <summary>
    /// Per-component in-bounce; all components share one t, so they bounce at the same instants.
    /// </summary>
    public static Vector4 EaseInBounce(Vector4 _start, Vector4 _end, float _t)
    {
        return new Vector4(EaseInBounce(_start.x, _end.x, _t), EaseInBounce(_start.y, _end.y, _t), EaseInBounce(_start.z, _end.z, _t), EaseInBounce(_start.w, _end.w, _t));
    }
    public static Vector3 EaseInBounce(Vector3 _start, Vector3 _end, float _t)
    {
        return new Vector3(EaseInBounce(_start.x, _end.x, _t), EaseInBounce(_start.y, _end.y, _t), EaseInBounce(_start.z, _end.z, _t));
    }
    public static Vector2 EaseInBounce(Vector2 _start, Vector2 _end, float _t)
    {
        return new Vector2(EaseInBounce(_start.x, _end.x, _t), EaseInBounce(_start.y, _end.y, _t));
    }
    /// <summary>
    /// For t in 0..1 the bounce factor never leaves 0..1. Channels eased between values inside 0..1
    /// therefore stay in that range, unlike with the back curves.
    /// </summary>
    public static Color EaseInBounce(Color _start, Color _end, float _t)
    {
        return new Color(EaseInBounce(_start.r, _end.r, _t), EaseInBounce(_start.g, _end.g, _t), EaseInBounce(_start.b, _end.b, _t), EaseInBounce(_start.a, _end.a, _t));
    }

    public static Vector4 EaseOutBounce(Vector4 _start, Vector4 _end, float _t)
    {
        return new Vector4(EaseOutBounce(_start.x, _end.x, _t), EaseOutBounce(_start.y, _end.y, _t), EaseOutBounce(_start.z, _end.z, _t), EaseOutBounce(_start.w, _end.w, _t));
    }
    public static Vector3 EaseOutBounce(Vector3 _start, Vector3 _end, float _t)
    {
        return new Vector3(EaseOutBounce(_start.x, _end.x, _t), EaseOutBounce(_start.y, _end.y, _t), EaseOutBounce(_start.z, _end.z, _t));
    }
    public static Vector2 EaseOutBounce(Vector2 _start, Vector2 _end, float _t)
    {
        return new Vector2(EaseOutBounce(_start.x, _end.x, _t), EaseOutBounce(_start.y, _end.y, _t));
    }
    public static Color EaseOutBounce(Color _start, Color _end, float _t)
    {
        return new Color(EaseOutBounce(_start.r, _end.r, _t), EaseOutBounce(_start.g, _end.g, _t), EaseOutBounce(_start.b, _end.b, _t), EaseOutBounce(_start.a, _end.a, _t));
    }

    /// <summary>
    /// Per-component in-out-bounce; each component passes its own midpoint at t = 0.5.
    /// </summary>
    public static Vector4 EaseInOutBounce(Vector4 _start, Vector4 _end, float _t)
    {
        return new Vector4(EaseInOutBounce(_start.x, _end.x, _t), EaseInOutBounce(_start.y, _end.y, _t), EaseInOutBounce(_start.z, _end.z, _t), EaseInOutBounce(_start.w, _end.w, _t));
    }
    public static Vector3 EaseInOutBounce(Vector3 _start, Vector3 _end, float _t)
    {
        return new Vector3(EaseInOutBounce(_start.x, _end.x, _t), EaseInOutBounce(_start.y, _end.y, _t), EaseInOutBounce(_start.z, _end.z, _t));
    }
    public static Vector2 EaseInOutBounce(Vector2 _start, Vector2 _end, float _t)
    {
        return new Vector2(EaseInOutBounce(_start.x, _end.x, _t), EaseInOutBounce(_start.y, _end.y, _t));
    }
    public static Color EaseInOutBounce(Color _start, Color _end, float _t)
    {
        return new Color(EaseInOutBounce(_start.r, _end.r, _t), EaseInOutBounce(_start.g, _end.g, _t), EaseInOutBounce(_start.b, _end.b, _t), EaseInOutBounce(_start.a, _end.a, _t));
    }



    #endregion


    #region circ

    /// <summary>
    /// The factor 1 − √(1 − t²) is 0 at t = 0, about 0.134 at t = 0.5 and 1 at t = 1, so the motion
    /// starts slowly and speeds up sharply near the end. For |t| &gt; 1 the square root gets a
    /// negative argument and Mathf.Sqrt yields NaN, which then flows into each overload built on
    /// this method.
    /// </summary>
    public static float EaseInCirc(float _start, float _end, float _t)
    {
        _end -= _start;
        return -_end * (Mathf.Sqrt(1 - _t * _t) - 1) + _start;
    }

    /// <summary>
    /// Shifting t by −1 makes √(1 − (t − 1)²) equal 0 at t = 0 and 1 at t = 1; t = 0.5 gives √0.75
    /// ≈ 0.866 of the change. The argument stays non-negative only for t in 0..2.
    /// </summary>
    public static float EaseOutCirc(float _start, float _end, float _t)
    {
        _t -= 1;
        _end -= _start;
        return _end * Mathf.Sqrt(1 - _t * _t) + _start;
    }

    /// <summary>
    /// Scales t by 2. The first branch is half an in-circ over 0..1; the second shifts the scaled t
    /// into −1..0 and adds half the change, so both branches meet at start + change/2. An original
    /// t below −0.5 or above 1.5 makes the square-root argument negative and the result NaN.
    /// </summary>
    public static float EaseInOutCirc(float _start, float _end, float _t)
    {
        _t /= .5f;
        _end -= _start;
        if (_t < 1) return -_end / 2f * (Mathf.Sqrt(1 - _t * _t) - 1) + _start;
        _t -= 2;
        return _end / 2 * (Mathf.Sqrt(1 - _t * _t) + 1) + _start;
    }

    /// <summary>
    /// Per-component in-circ; when t is out of range, NaN reaches every component at once.
    /// </summary>
    public static Vector4 EaseInCirc(Vector4 _start, Vector4 _end, float _t)
    {
        return new Vector4(EaseInCirc(_start.x, _end.x, _t), EaseInCirc(_start.y, _end.y, _t), EaseInCirc(_start.z, _end.z, _t), EaseInCirc(_start.w, _end.w, _t));
    }
    public static Vector3 EaseInCirc(Vector3 _start, Vector3 _end, float _t)
    {
        return new Vector3(EaseInCirc(_start.x, _end.x, _t), EaseInCirc(_start.y, _end.y, _t), EaseInCirc(_start.z, _end.z, _t));
    }
    public static Vector2 EaseInCirc(Vector2 _start, Vector2 _end, float _t)
    {
        return new Vector2(EaseInCirc(_start.x, _end.x, _t), EaseInCirc(_start.y, _end.y, _t));
    }
    public static Color EaseInCirc(Color _start, Color _end, float _t)
    {
        return new Color(EaseInCirc(_start.r, _end.r, _t), EaseInCirc(_start.g, _end.g, _t), EaseInCirc(_start.b, _end.b, _t), EaseInCirc(_start.a, _end.a, _t));
    }

    /// <summary>
    /// Per-component out-circ; with t = 0.5 each component is already about 86.6% of the way to its
    /// end.
    /// </summary>
    public static Vector4 EaseOutCirc(Vector4 _start, Vector4 _end, float _t)
    {
        return new Vector4(EaseOutCirc(_start.x, _end.x, _t), EaseOutCirc(_start.y, _end.y, _t), EaseOutCirc(_start.z, _end.z, _t), EaseOutCirc(_start.w, _end.w, _t));
    }
    public static Vector3 EaseOutCirc(Vector3 _start, Vector3 _end, float _t)
    {
        return new Vector3(EaseOutCirc(_start.x, _end.x, _t), EaseOutCirc(_start.y, _end.y, _t), EaseOutCirc(_start.z, _end.z, _t));
    }
    public static Vector2 EaseOutCirc(Vector2 _start, Vector2 _end, float _t)
    {
        return new Vector2(EaseOutCirc(_start.x, _end.x, _t), EaseOutCirc(_start.y, _end.y, _t));
    }
    public static Color EaseOutCirc(Color _start, Color _end, float _t)
    {
        return new Color(EaseOutCirc(_start.r, _end.r, _t), EaseOutCirc(_start.g, _end.g, _t), EaseOutCirc(_start.b, _end.b, _t), EaseOutCirc(_start.a, _end.a, _t));
    }

    public static Vector4 EaseInOutCirc(Vector4 _start, Vector4 _end, float _t)
    {
        return new Vector4(EaseInOutCirc(_start.x, _end.x, _t), EaseInOutCirc(_start.y, _end.y, _t), EaseInOutCirc(_start.z, _end.z, _t), EaseInOutCirc(_start.w, _end.w, _t));
    }
    public static Vector3 EaseInOutCirc(Vector3 _start, Vector3 _end, float _t)
    {
        return new Vector3(EaseInOutCirc(_start.x, _end.x, _t), EaseInOutCirc(_start.y, _end.y, _t), EaseInOutCirc(_start.z, _end.z, _t));
    }
    public static Vector2 EaseInOutCirc(Vector2 _start, Vector2 _end, float _t)
    {
        return new Vector2(EaseInOutCirc(_start.x, _end.x, _t), EaseInOutCirc(_start.y, _end.y, _t));
    }
    public static Color EaseInOutCirc(Color _start, Color _end, float _t)
    {
        return new Color(EaseInOutCirc(_start.r, _end.r, _t), EaseInOutCirc(_start.g, _end.g, _t), EaseInOutCirc(_start.b, _end.b, _t), EaseInOutCirc(_start.a, _end.a, _t));
    }


    #endregion


    #region cubic

    /// <summary>
    /// Factor t³: t = 0.5 gives 0.125 of the change, so start 0, end 8 yields 1. A negative t gives
    /// a negative factor, which moves the value behind start.
    /// </summary>
    public static float EaseInCubic(float _start, float _end, float _t)
    {
        _end -= _start;
        return _end * _t * _t * _t + _start;
    }

    /// <summary>
    /// With u = t − 1, u³ + 1 rises from 0 at t = 0 to 1 at t = 1. t = 0.5 gives 1 − 0.125 = 0.875
    /// of the change, the mirror of the in-cubic value.
    /// </summary>
    public static float EaseOutCubic(float _start, float _end, float _t)
    {
        _t -= 1;
        _end -= _start;
        return _end * (_t * _t * _t + 1) + _start;
    }

    /// <summary>
    /// Doubles t. The first half is half the change times the scaled t³; the second shifts the
    /// scaled t by −2 into −1..0 and adds 2 before halving. Worked: t = 0.25 scales to 0.5 and
    /// gives 0.0625 of the change; t = 0.75 scales to 1.5, shifts to −0.5 and gives (−0.125 + 2)/2
    /// = 0.9375, its mirror.
    /// </summary>
    public static float EaseInOutCubic(float _start, float _end, float _t)
    {
        _t /= .5f;
        _end -= _start;
        if (_t < 1) return _end / 2f * _t * _t * _t + _start;
        _t -= 2;
        return _end / 2 * (_t * _t * _t + 2) + _start;
    }


    /// <summary>
    /// Per-component in-cubic; a component whose start equals its end has zero change and stays
    /// fixed for any t.
    /// </summary>
    public static Vector4 EaseInCubic(Vector4 _start, Vector4 _end, float _t)
    {
        return new Vector4(EaseInCubic(_start.x, _end.x, _t), EaseInCubic(_start.y, _end.y, _t), EaseInCubic(_start.z, _end.z, _t), EaseInCubic(_start.w, _end.w, _t));
    }
    public static Vector3 EaseInCubic(Vector3 _start, Vector3 _end, float _t)
    {
        return new Vector3(EaseInCubic(_start.x, _end.x, _t), EaseInCubic(_start.y, _end.y, _t), EaseInCubic(_start.z, _end.z, _t));
    }
    public static Vector2 EaseInCubic(Vector2 _start, Vector2 _end, float _t)
    {
        return new Vector2(EaseInCubic(_start.x, _end.x, _t), EaseInCubic(_start.y, _end.y, _t));
    }
    public static Color EaseInCubic(Color _start, Color _end, float _t)
    {
        return new Color(EaseInCubic(_start.r, _end.r, _t), EaseInCubic(_start.g, _end.g, _t), EaseInCubic(_start.b, _end.b, _t), EaseInCubic(_start.a, _end.a, _t));
    }

    /// <summary>
    /// Per-component out-cubic, applying the same factor of t to every component.
    /// </summary>
    public static Vector4 EaseOutCubic(Vector4 _start, Vector4 _end, float _t)
    {
        return new Vector4(EaseOutCubic(_start.x, _end.x, _t), EaseOutCubic(_start.y, _end.y, _t), EaseOutCubic(_start.z, _end.z, _t), EaseOutCubic(_start.w, _end.w, _t));
    }
    public static Vector3 EaseOutCubic(Vector3 _start, Vector3 _end, float _t)
    {
        return new Vector3(EaseOutCubic(_start.x, _end.x, _t), EaseOutCubic(_start.y, _end.y, _t), EaseOutCubic(_start.z, _end.z, _t));
    }
    public static Vector2 EaseOutCubic(Vector2 _start, Vector2 _end, float _t)
    {
        return new Vector2(EaseOutCubic(_start.x, _end.x, _t), EaseOutCubic(_start.y, _end.y, _t));
    }
    public static Color EaseOutCubic(Color _start, Color _end, float _t)
    {
        return new Color(EaseOutCubic(_start.r, _end.r, _t), EaseOutCubic(_start.g, _end.g, _t), EaseOutCubic(_start.b, _end.b, _t), EaseOutCubic(_start.a, _end.a, _t));
    }

    /// <summary>
    /// Per-component in-out-cubic; each component is halfway along at t = 0.5.
    /// </summary>
    public static Vector4 EaseInOutCubic(Vector4 _start, Vector4 _end, float _t)
    {
        return new Vector4(EaseInOutCubic(_start.x, _end.x, _t), EaseInOutCubic(_start.y, _end.y, _t), EaseInOutCubic(_start.z, _end.z, _t), EaseInOutCubic(_start.w, _end.w, _t));
    }
    public static Vector3 EaseInOutCubic(Vector3 _start, Vector3 _end, float _t)
    {
        return new Vector3(EaseInOutCubic(_start.x, _end.x, _t), EaseInOutCubic(_start.y, _end.y, _t), EaseInOutCubic(_start.z, _end.z, _t));
    }
    public static Vector2 EaseInOutCubic(Vector2 _start, Vector2 _end, float _t)
    {
        return new Vector2(EaseInOutCubic(_start.x, _end.x, _t), EaseInOutCubic(_start.y, _end.y, _t));
    }
    public static Color EaseInOutCubic(Color _start, Color _end, float _t)
    {
        return new Color(EaseInOutCubic(_start.r, _end.r, _t), EaseInOutCubic(_start.g, _end.g, _t), EaseInOutCubic(_start.b, _end.b, _t), EaseInOutCubic(_start.a, _end.a, _t));
    }


    #endregion


    #region expo

    /// <summary>
    /// The factor 2^(10(t − 1)) equals 1 at t = 1 but 2⁻¹⁰ = 1/1024 at t = 0. So start 0, end 1024
    /// returns 1, not 0, at t = 0, because neither end is handled specially.
    /// </summary>
    public static float EaseInExpo(float _start, float _end, float _t)
    {
        _end -= _start;
        return _end * Mathf.Pow(2, 10 * (_t / 1 - 1)) + _start;
    }

    /// <summary>
    /// The factor 1 − 2^(−10t) is 0 at t = 0 but 1 − 1/1024 at t = 1, so end is reached only to
    /// within change/1024.
    /// </summary>
    public static float EaseOutExpo(float _start, float _end, float _t)
    {
        _end -= _start;
        return _end * (-Mathf.Pow(2, -10 * _t / 1) + 1) + _start;
    }

    /// <summary>
    /// When the scaled t is under 1, the result is half the change times 2^(10(t − 1)); otherwise t
    /// is reduced by 1 into 0..1 and the out form is applied to the upper half. At t = 0.5 the
    /// second branch runs with 0 and gives exactly start + change/2, while the two ends are off by
    /// change/2048.
    /// </summary>
    public static float EaseInOutExpo(float _start, float _end, float _t)
    {
        _t /= .5f;
        _end -= _start;
        if (_t < 1) return _end / 2f * Mathf.Pow(2, 10 * (_t - 1)) + _start;
        // Unlike the cubic, quart and quint in-out curves, this one shifts by 1 rather than 2, so
        // its second-branch input runs 0..1.
        _t--;
        return _end / 2f * (-Mathf.Pow(2, -10 * _t) + 2) + _start;
    }


    /// <summary>
    /// Per-component in-expo; each component carries the same 1/1024-of-its-change offset at t = 0.
    /// </summary>
    public static Vector4 EaseInExpo(Vector4 _start, Vector4 _end, float _t)
    {
        return new Vector4(EaseInExpo(_start.x, _end.x, _t), EaseInExpo(_start.y, _end.y, _t), EaseInExpo(_start.z, _end.z, _t), EaseInExpo(_start.w, _end.w, _t));
    }
    public static Vector3 EaseInExpo(Vector3 _start, Vector3 _end, float _t)
    {
        return new Vector3(EaseInExpo(_start.x, _end.x, _t), EaseInExpo(_start.y, _end.y, _t), EaseInExpo(_start.z, _end.z, _t));
    }
    public static Vector2 EaseInExpo(Vector2 _start, Vector2 _end, float _t)
    {
        return new Vector2(EaseInExpo(_start.x, _end.x, _t), EaseInExpo(_start.y, _end.y, _t));
    }
    public static Color EaseInExpo(Color _start, Color _end, float _t)
    {
        return new Color(EaseInExpo(_start.r, _end.r, _t), EaseInExpo(_start.g, _end.g, _t), EaseInExpo(_start.b, _end.b, _t), EaseInExpo(_start.a, _end.a, _t));
    }


    /// <summary>
    /// Per-component out-expo; each component falls short of its end by 1/1024 of its own change at
    /// t = 1.
    /// </summary>
    public static Vector4 EaseOutExpo(Vector4 _start, Vector4 _end, float _t)
    {
        return new Vector4(EaseOutExpo(_start.x, _end.x, _t), EaseOutExpo(_start.y, _end.y, _t), EaseOutExpo(_start.z, _end.z, _t), EaseOutExpo(_start.w, _end.w, _t));
    }
    public static Vector3 EaseOutExpo(Vector3 _start, Vector3 _end, float _t)
    {
        return new Vector3(EaseOutExpo(_start.x, _end.x, _t), EaseOutExpo(_start.y, _end.y, _t), EaseOutExpo(_start.z, _end.z, _t));
    }
    public static Vector2 EaseOutExpo(Vector2 _start, Vector2 _end, float _t)
    {
        return new Vector2(EaseOutExpo(_start.x, _end.x, _t), EaseOutExpo(_start.y, _end.y, _t));
    }
    public static Color EaseOutExpo(Color _start, Color _end, float _t)
    {
        return new Color(EaseOutExpo(_start.r, _end.r, _t), EaseOutExpo(_start.g, _end.g, _t), EaseOutExpo(_start.b, _end.b, _t), EaseOutExpo(_start.a, _end.a, _t));
    }
    /// <summary>
    /// Per-component in-out-expo, with every component exactly at its midpoint when t = 0.5.
    /// </summary>
    public static Vector4 EaseInOutExpo(Vector4 _start, Vector4 _end, float _t)
    {
        return new Vector4(EaseInOutExpo(_start.x, _end.x, _t), EaseInOutExpo(_start.y, _end.y, _t), EaseInOutExpo(_start.z, _end.z, _t), EaseInOutExpo(_start.w, _end.w, _t));
    }
    public static Vector3 EaseInOutExpo(Vector3 _start, Vector3 _end, float _t)
    {
        return new Vector3(EaseInOutExpo(_start.x, _end.x, _t), EaseInOutExpo(_start.y, _end.y, _t), EaseInOutExpo(_start.z, _end.z, _t));
    }
    public static Vector2 EaseInOutExpo(Vector2 _start, Vector2 _end, float _t)
    {
        return new Vector2(EaseInOutExpo(_start.x, _end.x, _t), EaseInOutExpo(_start.y, _end.y, _t));
    }
    public static Color EaseInOutExpo(Color _start, Color _end, float _t)
    {
        return new Color(EaseInOutExpo(_start.r, _end.r, _t), EaseInOutExpo(_start.g, _end.g, _t), EaseInOutExpo(_start.b, _end.b, _t), EaseInOutExpo(_start.a, _end.a, _t));
    }


    #endregion


    #region lerp

    /// <summary>
    /// LerpUnclamped extrapolates outside 0..1: start 0, end 10 gives 15 at t = 1.5 and −5 at t =
    /// −0.5.
    /// </summary>
    public static float EaseLerp(float _start, float _end, float _t)
    {
        return Mathf.LerpUnclamped(_start, _end, _t);
    }
    public static Vector2 EaseLerp(Vector2 _start, Vector2 _end, float _t)
    {
        return Vector2.LerpUnclamped(_start, _end, _t);
    }
    public static Vector3 EaseLerp(Vector3 _start, Vector3 _end, float _t)
    {
        return Vector3.LerpUnclamped(_start, _end, _t);
    }
    public static Vector4 EaseLerp(Vector4 _start, Vector4 _end, float _t)
    {
        return Vector4.LerpUnclamped(_start, _end, _t);
    }
    /// <summary>
    /// Colour lerp is unclamped too, so a t past 1 can push channels beyond 1 and a negative t can
    /// push them below 0.
    /// </summary>
    public static Color EaseLerp(Color _start, Color _end, float _t)
    {
        return Color.LerpUnclamped(_start, _end, _t);
    }
    /// <summary>
    /// The only Quaternion member. It interpolates along the arc between the two rotations instead
    /// of per component, and a t outside 0..1 carries the rotation on past either end.
    /// </summary>
    public static Quaternion EaseSLerp(Quaternion _start, Quaternion _end, float _t)
    {
        return Quaternion.SlerpUnclamped(_start, _end, _t);
    }


    #endregion


    #region quad

    /// <summary>
    /// Factor t²: t = 0.5 gives 0.25 of the change. Negative t gives the same factor as positive t,
    /// so the curve turns back toward end.
    /// </summary>
    public static float EaseInQuad(float _start, float _end, float _t)
    {
        _end -= _start;
        return _end * _t * _t + _start;
    }

    /// <summary>
    /// −t(t − 2) equals 2t − t², which rises from 0 to 1 with t = 0.5 giving 0.75. It peaks at t =
    /// 1 and then falls, returning to start at t = 2.
    /// </summary>
    public static float EaseOutQuad(float _start, float _end, float _t)
    {
        _end -= _start;
        return -_end * _t * (_t - 2) + _start;
    }

    /// <summary>
    /// The first branch is half the change times the scaled t². The second reduces the scaled t by
    /// 1, not 2, so u runs 0..1, and −(u(u − 2) − 1)/2 goes from 0.5 to 1. Worked: t = 0.75 scales
    /// to 1.5, gives u = 0.5 and (0.75 + 1)/2 = 0.875.
    /// </summary>
    public static float EaseInOutQuad(float _start, float _end, float _t)
    {
        _t /= .5f;
        _end -= _start;
        if (_t < 1) return _end / 2f * _t * _t + _start;
        _t--;
        return -_end / 2f * ((_t) * (_t - 2) - 1) + _start;
    }

    /// <summary>
    /// Per-component in-quad, applying one t to every component.
    /// </summary>
    public static Vector4 EaseInQuad(Vector4 _start, Vector4 _end, float _t)
    {
        return new Vector4(EaseInQuad(_start.x, _end.x, _t), EaseInQuad(_start.y, _end.y, _t), EaseInQuad(_start.z, _end.z, _t), EaseInQuad(_start.w, _end.w, _t));
    }
    public static Vector3 EaseInQuad(Vector3 _start, Vector3 _end, float _t)
    {
        return new Vector3(EaseInQuad(_start.x, _end.x, _t), EaseInQuad(_start.y, _end.y, _t), EaseInQuad(_start.z, _end.z, _t));
    }
    public static Vector2 EaseInQuad(Vector2 _start, Vector2 _end, float _t)
    {
        return new Vector2(EaseInQuad(_start.x, _end.x, _t), EaseInQuad(_start.y, _end.y, _t));
    }
    public static Color EaseInQuad(Color _start, Color _end, float _t)
    {
        return new Color(EaseInQuad(_start.r, _end.r, _t), EaseInQuad(_start.g, _end.g, _t), EaseInQuad(_start.b, _end.b, _t), EaseInQuad(_start.a, _end.a, _t));
    }


    /// <summary>
    /// Per-component out-quad; past t = 1 each component heads back toward its start.
    /// </summary>
    public static Vector4 EaseOutQuad(Vector4 _start, Vector4 _end, float _t)
    {
        return new Vector4(EaseOutQuad(_start.x, _end.x, _t), EaseOutQuad(_start.y, _end.y, _t), EaseOutQuad(_start.z, _end.z, _t), EaseOutQuad(_start.w, _end.w, _t));
    }
    public static Vector3 EaseOutQuad(Vector3 _start, Vector3 _end, float _t)
    {
        return new Vector3(EaseOutQuad(_start.x, _end.x, _t), EaseOutQuad(_start.y, _end.y, _t), EaseOutQuad(_start.z, _end.z, _t));
    }
    public static Vector2 EaseOutQuad(Vector2 _start, Vector2 _end, float _t)
    {
        return new Vector2(EaseOutQuad(_start.x, _end.x, _t), EaseOutQuad(_start.y, _end.y, _t));
    }
    public static Color EaseOutQuad(Color _start, Color _end, float _t)
    {
        return new Color(EaseOutQuad(_start.r, _end.r, _t), EaseOutQuad(_start.g, _end.g, _t), EaseOutQuad(_start.b, _end.b, _t), EaseOutQuad(_start.a, _end.a, _t));
    }


    /// <summary>
    /// Per-component in-out-quad, passing each component's midpoint at t = 0.5.
    /// </summary>
    public static Vector4 EaseInOutQuad(Vector4 _start, Vector4 _end, float _t)
    {
        return new Vector4(EaseInOutQuad(_start.x, _end.x, _t), EaseInOutQuad(_start.y, _end.y, _t), EaseInOutQuad(_start.z, _end.z, _t), EaseInOutQuad(_start.w, _end.w, _t));
    }
    public static Vector3 EaseInOutQuad(Vector3 _start, Vector3 _end, float _t)
    {
        return new Vector3(EaseInOutQuad(_start.x, _end.x, _t), EaseInOutQuad(_start.y, _end.y, _t), EaseInOutQuad(_start.z, _end.z, _t));
    }
    public static Vector2 EaseInOutQuad(Vector2 _start, Vector2 _end, float _t)
    {
        return new Vector2(EaseInOutQuad(_start.x, _end.x, _t), EaseInOutQuad(_start.y, _end.y, _t));
    }
    public static Color EaseInOutQuad(Color _start, Color _end, float _t)
    {
        return new Color(EaseInOutQuad(_start.r, _end.r, _t), EaseInOutQuad(_start.g, _end.g, _t), EaseInOutQuad(_start.b, _end.b, _t), EaseInOutQuad(_start.a, _end.a, _t));
    }


    #endregion


    #region quart

    /// <summary>
    /// Factor t⁴: t = 0.5 gives 0.0625. Because the power is even, t = −0.5 gives the same value.
    /// </summary>
    public static float EaseInQuart(float _start, float _end, float _t)
    {
        _end -= _start;
        return _end * _t * _t * _t * _t + _start;
    }

    /// <summary>
    /// With u = t − 1 the factor is 1 − u⁴; t = 0.5 gives 1 − 0.0625 = 0.9375. Because u⁴ is never
    /// negative, this form negates the change, where the odd-power out curves add 1 instead.
    /// </summary>
    public static float EaseOutQuart(float _start, float _end, float _t)
    {
        _t -= 1;
        _end -= _start;
        return -_end * (_t * _t * _t * _t - 1) + _start;
    }

    /// <summary>
    /// Doubles t. The first half is half the change times the scaled t⁴; the second half shifts the
    /// scaled t by −2.
    /// </summary>
    public static float EaseInOutQuart(float _start, float _end, float _t)
    {
        _t /= .5f;
        _end -= _start;
        if (_t < 1) return _end / 2f * _t * _t * _t * _t + _start;
        _t -= 2;
        // With u in −1..0, −(u⁴ − 2)/2 runs from 0.5 to 1. Worked: t = 0.75 gives u = −0.5 and (2
        // − 0.0625)/2 = 0.96875.
        return -_end / 2f * ((_t) * _t * _t * _t - 2) + _start;
    }


    /// <summary>
    /// Per-component in-quart, using the same t for every component.
    /// </summary>
    public static Vector4 EaseInQuart(Vector4 _start, Vector4 _end, float _t)
    {
        return new Vector4(EaseInQuart(_start.x, _end.x, _t), EaseInQuart(_start.y, _end.y, _t), EaseInQuart(_start.z, _end.z, _t), EaseInQuart(_start.w, _end.w, _t));
    }
    public static Vector3 EaseInQuart(Vector3 _start, Vector3 _end, float _t)
    {
        return new Vector3(EaseInQuart(_start.x, _end.x, _t), EaseInQuart(_start.y, _end.y, _t), EaseInQuart(_start.z, _end.z, _t));
    }
    public static Vector2 EaseInQuart(Vector2 _start, Vector2 _end, float _t)
    {
        return new Vector2(EaseInQuart(_start.x, _end.x, _t), EaseInQuart(_start.y, _end.y, _t));
    }
    public static Color EaseInQuart(Color _start, Color _end, float _t)
    {
        return new Color(EaseInQuart(_start.r, _end.r, _t), EaseInQuart(_start.g, _end.g, _t), EaseInQuart(_start.b, _end.b, _t), EaseInQuart(_start.a, _end.a, _t));
    }

    /// <summary>
    /// Per-component out-quart; overshoot past end happens only for t outside 0..2.
    /// </summary>
    public static Vector4 EaseOutQuart(Vector4 _start, Vector4 _end, float _t)
    {
        return new Vector4(EaseOutQuart(_start.x, _end.x, _t), EaseOutQuart(_start.y, _end.y, _t), EaseOutQuart(_start.z, _end.z, _t), EaseOutQuart(_start.w, _end.w, _t));
    }
    public static Vector3 EaseOutQuart(Vector3 _start, Vector3 _end, float _t)
    {
        return new Vector3(EaseOutQuart(_start.x, _end.x, _t), EaseOutQuart(_start.y, _end.y, _t), EaseOutQuart(_start.z, _end.z, _t));
    }
    public static Vector2 EaseOutQuart(Vector2 _start, Vector2 _end, float _t)
    {
        return new Vector2(EaseOutQuart(_start.x, _end.x, _t), EaseOutQuart(_start.y, _end.y, _t));
    }
    public static Color EaseOutQuart(Color _start, Color _end, float _t)
    {
        return new Color(EaseOutQuart(_start.r, _end.r, _t), EaseOutQuart(_start.g, _end.g, _t), EaseOutQuart(_start.b, _end.b, _t), EaseOutQuart(_start.a, _end.a, _t));
    }

    /// <summary>
    /// Per-component in-out-quart, with each component at its midpoint when t = 0.5.
    /// </summary>
    public static Vector4 EaseInOutQuart(Vector4 _start, Vector4 _end, float _t)
    {
        return new Vector4(EaseInOutQuart(_start.x, _end.x, _t), EaseInOutQuart(_start.y, _end.y, _t), EaseInOutQuart(_start.z, _end.z, _t), EaseInOutQuart(_start.w, _end.w, _t));
    }
    public static Vector3 EaseInOutQuart(Vector3 _start, Vector3 _end, float _t)
    {
        return new Vector3(EaseInOutQuart(_start.x, _end.x, _t), EaseInOutQuart(_start.y, _end.y, _t), EaseInOutQuart(_start.z, _end.z, _t));
    }
    public static Vector2 EaseInOutQuart(Vector2 _start, Vector2 _end, float _t)
    {
        return new Vector2(EaseInOutQuart(_start.x, _end.x, _t), EaseInOutQuart(_start.y, _end.y, _t));
    }
    public static Color EaseInOutQuart(Color _start, Color _end, float _t)
    {
        return new Color(EaseInOutQuart(_start.r, _end.r, _t), EaseInOutQuart(_start.g, _end.g, _t), EaseInOutQuart(_start.b, _end.b, _t), EaseInOutQuart(_start.a, _end.a, _t));
    }


    #endregion


    #region quint

    /// <summary>
    /// Factor t⁵: t = 0.5 gives 0.03125 of the change, slower at first than the quad, cubic or
    /// quart curves.
    /// </summary>
    public static float EaseInQuint(float _start, float _end, float _t)
    {
        _end -= _start;
        return _end * _t * _t * _t * _t * _t + _start;
    }

    /// <summary>
    /// With u = t − 1, u⁵ + 1 goes from 0 to 1; t = 0.5 gives 0.96875.
    /// </summary>
    public static float EaseOutQuint(float _start, float _end, float _t)
    {
        _t -= 1;
        _end -= _start;
        return _end * (_t * _t * _t * _t * _t + 1) + _start;
    }

    /// <summary>
    /// Doubles t, then uses half a quintic on each side. Worked: t = 0.25 scales to 0.5 and gives
    /// 0.5 × 0.03125 = 0.015625 of the change.
    /// </summary>
    public static float EaseInOutQuint(float _start, float _end, float _t)
    {
        _t /= .5f;
        _end -= _start;
        if (_t < 1) return _end / 2f * _t * _t * _t * _t * _t + _start;
        _t -= 2;
        return _end / 2f * (_t * _t * _t * _t * _t + 2) + _start;
    }

    /// <summary>
    /// Per-component in-quint, applying one t to each component.
    /// </summary>
    public static Vector4 EaseInQuint(Vector4 _start, Vector4 _end, float _t)
    {
        return new Vector4(EaseInQuint(_start.x, _end.x, _t), EaseInQuint(_start.y, _end.y, _t), EaseInQuint(_start.z, _end.z, _t), EaseInQuint(_start.w, _end.w, _t));
    }
    public static Vector3 EaseInQuint(Vector3 _start, Vector3 _end, float _t)
    {
        return new Vector3(EaseInQuint(_start.x, _end.x, _t), EaseInQuint(_start.y, _end.y, _t), EaseInQuint(_start.z, _end.z, _t));
    }
    public static Vector2 EaseInQuint(Vector2 _start, Vector2 _end, float _t)
    {
        return new Vector2(EaseInQuint(_start.x, _end.x, _t), EaseInQuint(_start.y, _end.y, _t));
    }
    public static Color EaseInQuint(Color _start, Color _end, float _t)
    {
        return new Color(EaseInQuint(_start.r, _end.r, _t), EaseInQuint(_start.g, _end.g, _t), EaseInQuint(_start.b, _end.b, _t), EaseInQuint(_start.a, _end.a, _t));
    }


    /// <summary>
    /// Per-component out-quint, following the same factor of t for every component.
    /// </summary>
    public static Vector4 EaseOutQuint(Vector4 _start, Vector4 _end, float _t)
    {
        return new Vector4(EaseOutQuint(_start.x, _end.x, _t), EaseOutQuint(_start.y, _end.y, _t), EaseOutQuint(_start.z, _end.z, _t), EaseOutQuint(_start.w, _end.w, _t));
    }
    public static Vector3 EaseOutQuint(Vector3 _start, Vector3 _end, float _t)
    {
        return new Vector3(EaseOutQuint(_start.x, _end.x, _t), EaseOutQuint(_start.y, _end.y, _t), EaseOutQuint(_start.z, _end.z, _t));
    }
    public static Vector2 EaseOutQuint(Vector2 _start, Vector2 _end, float _t)
    {
        return new Vector2(EaseOutQuint(_start.x, _end.x, _t), EaseOutQuint(_start.y, _end.y, _t));
    }
    public static Color EaseOutQuint(Color _start, Color _end, float _t)
    {
        return new Color(EaseOutQuint(_start.r, _end.r, _t), EaseOutQuint(_start.g, _end.g, _t), EaseOutQuint(_start.b, _end.b, _t), EaseOutQuint(_start.a, _end.a, _t));
    }


    /// <summary>
    /// Per-component in-out-quint, passing each component's midpoint at t = 0.5.
    /// </summary>
    public static Vector4 EaseInOutQuint(Vector4 _start, Vector4 _end, float _t)
    {
        return new Vector4(EaseInOutQuint(_start.x, _end.x, _t), EaseInOutQuint(_start.y, _end.y, _t), EaseInOutQuint(_start.z, _end.z, _t), EaseInOutQuint(_start.w, _end.w, _t));
    }
    public static Vector3 EaseInOutQuint(Vector3 _start, Vector3 _end, float _t)
    {
        return new Vector3(EaseInOutQuint(_start.x, _end.x, _t), EaseInOutQuint(_start.y, _end.y, _t), EaseInOutQuint(_start.z, _end.z, _t));
    }
    public static Vector2 EaseInOutQuint(Vector2 _start, Vector2 _end, float _t)
    {
        return new Vector2(EaseInOutQuint(_start.x, _end.x, _t), EaseInOutQuint(_start.y, _end.y, _t));
    }
    public static Color EaseInOutQuint(Color _start, Color _end, float _t)
    {
        return new Color(EaseInOutQuint(_start.r, _end.r, _t), EaseInOutQuint(_start.g, _end.g, _t), EaseInOutQuint(_start.b, _end.b, _t), EaseInOutQuint(_start.a, _end.a, _t));
    }


    #endregion


    #region sine

    /// <summary>
    /// Equals change × (1 − cos(tπ/2)); t = 0.5 gives 1 − 0.7071 ≈ 0.293. Cosine is periodic, so
    /// the curve does not stop at end: t = 2 gives twice the change, start + 2 × change.
    /// </summary>
    public static float EaseInSine(float _start, float _end, float _t)
    {
        _end -= _start;
        return -_end * Mathf.Cos(_t / 1 * (Mathf.PI / 2)) + _end + _start;
    }

    /// <summary>
    /// Factor sin(tπ/2): t = 0.5 gives about 0.707. At t = 2 the sine returns to 0, bringing the
    /// value back to start.
    /// </summary>
    public static float EaseOutSine(float _start, float _end, float _t)
    {
        _end -= _start;
        return _end * Mathf.Sin(_t / 1 * (Mathf.PI / 2)) + _start;
    }

    /// <summary>
    /// Uses a single formula with no branch: (1 − cos(πt))/2 is 0 at t = 0, 0.5 at t = 0.5 and 1 at
    /// t = 1, then falls back and reaches start again at t = 2.
    /// </summary>
    public static float EaseInOutSine(float _start, float _end, float _t)
    {
        _end -= _start;
        return -_end / 2f * (Mathf.Cos(Mathf.PI * _t / 1) - 1) + _start;
    }



    /// <summary>
    /// Per-component in-sine, applying the same t to every component.
    /// </summary>
    public static Vector4 EaseInSine(Vector4 _start, Vector4 _end, float _t)
    {
        return new Vector4(EaseInSine(_start.x, _end.x, _t), EaseInSine(_start.y, _end.y, _t), EaseInSine(_start.z, _end.z, _t), EaseInSine(_start.w, _end.w, _t));
    }
    public static Vector3 EaseInSine(Vector3 _start, Vector3 _end, float _t)
    {
        return new Vector3(EaseInSine(_start.x, _end.x, _t), EaseInSine(_start.y, _end.y, _t), EaseInSine(_start.z, _end.z, _t));
    }
    public static Vector2 EaseInSine(Vector2 _start, Vector2 _end, float _t)
    {
        return new Vector2(EaseInSine(_start.x, _end.x, _t), EaseInSine(_start.y, _end.y, _t));
    }
    public static Color EaseInSine(Color _start, Color _end, float _t)
    {
        return new Color(EaseInSine(_start.r, _end.r, _t), EaseInSine(_start.g, _end.g, _t), EaseInSine(_start.b, _end.b, _t), EaseInSine(_start.a, _end.a, _t));
    }

    /// <summary>
    /// Per-component out-sine; a t beyond 1 swings each component back toward its start.
    /// </summary>
    public static Vector4 EaseOutSine(Vector4 _start, Vector4 _end, float _t)
    {
        return new Vector4(EaseOutSine(_start.x, _end.x, _t), EaseOutSine(_start.y, _end.y, _t), EaseOutSine(_start.z, _end.z, _t), EaseOutSine(_start.w, _end.w, _t));
    }
    public static Vector3 EaseOutSine(Vector3 _start, Vector3 _end, float _t)
    {
        return new Vector3(EaseOutSine(_start.x, _end.x, _t), EaseOutSine(_start.y, _end.y, _t), EaseOutSine(_start.z, _end.z, _t));
    }
    public static Vector2 EaseOutSine(Vector2 _start, Vector2 _end, float _t)
    {
        return new Vector2(EaseOutSine(_start.x, _end.x, _t), EaseOutSine(_start.y, _end.y, _t));
    }
    public static Color EaseOutSine(Color _start, Color _end, float _t)
    {
        return new Color(EaseOutSine(_start.r, _end.r, _t), EaseOutSine(_start.g, _end.g, _t), EaseOutSine(_start.b, _end.b, _t), EaseOutSine(_start.a, _end.a, _t));
    }

    /// <summary>
    /// Per-component in-out-sine, with every component halfway along at t = 0.5.
    /// </summary>
    public static Vector4 EaseInOutSine(Vector4 _start, Vector4 _end, float _t)
    {
        return new Vector4(EaseInOutSine(_start.x, _end.x, _t), EaseInOutSine(_start.y, _end.y, _t), EaseInOutSine(_start.z, _end.z, _t), EaseInOutSine(_start.w, _end.w, _t));
    }
    public static Vector3 EaseInOutSine(Vector3 _start, Vector3 _end, float _t)
    {
        return new Vector3(EaseInOutSine(_start.x, _end.x, _t), EaseInOutSine(_start.y, _end.y, _t), EaseInOutSine(_start.z, _end.z, _t));
    }
    public static Vector2 EaseInOutSine(Vector2 _start, Vector2 _end, float _t)
    {
        return new Vector2(EaseInOutSine(_start.x, _end.x, _t), EaseInOutSine(_start.y, _end.y, _t));
    }
    /// <summary>
    /// For t in 0..1 the sine factors stay within 0..1, so channels eased between values in 0..1
    /// remain in range.
    /// </summary>
    public static Color EaseInOutSine(Color _start, Color _end, float _t)
    {
        return new Color(EaseInOutSine(_start.r, _end.r, _t), EaseInOutSine(_start.g, _end.g, _t), EaseInOutSine(_start.b, _end.b, _t), EaseInOutSine(_start.a, _end.a, _t));
    }


    #endregion

}
