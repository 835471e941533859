using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

/// <summary>
/// Needs a Text component on the same GameObject. The locale values are read and written only once,
/// at Start.
/// </summary>
public class PreciseLocaleText : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
        // this is a script to test the precise locale module. Just applies some gibberish to a text field
        GetComponent<Text>().text = String.Format("LANGUAGE ID: {0} \nLANGUAGE: {1} \n REGION: {2} \n CURRENCY CODE: {3} \n CURRENCY SYMBOL: {4}",
            PreciseLocale.GetLanguageID(),
            PreciseLocale.GetLanguage(),
            PreciseLocale.GetRegion(),
            PreciseLocale.GetCurrencyCode(),
            PreciseLocale.GetCurrencySymbol()
    );
    }
}
