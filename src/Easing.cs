// Easing equations: t the time so far, b the start value, c the change, d the duration.
public static class Easing
{
    public static float Linear(float t, float b, float c, float d)
    {
        return c * t / d + b;
    }

    public static float ExpoEaseOut(float t, float b, float c, float d)
    {
        return (t >= d) ? b + c : c * (1f - (float)System.Math.Pow(2, -10 * t / d)) + b;
    }
}
