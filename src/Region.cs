/*
 * Turns speeds held in km/h into the chosen unit and back; SetMeasure must run first, as the
 * multiplier starts at zero.
 */
using UnityEngine;

public static class Region
{
    private static float measureMultpilier;
    private static string measureName;
    public static bool IsEnglish => Application.systemLanguage == SystemLanguage.English;
    public static string GetMeasure(float value) => Mathf.Round(value * measureMultpilier) + measureName;
    public static float DivideValue(float value) => value / measureMultpilier;

    public static void SetMeasure()
    {
        if (Preference.measureUnit == Preference.MeasureUnit.KM)
        {
            measureMultpilier = 1;
            measureName = " KM/h";
        }
        else
        {
            // One mile is 1.609344 km, so 100 km/h shows as 62 MPH.
            measureMultpilier = 1 / 1.6093440f;
            measureName = " MPH";
        }
    }
}
