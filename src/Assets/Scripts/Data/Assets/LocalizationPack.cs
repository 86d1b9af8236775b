/*
 * Groups Localization assets in one ScriptableObject and finds one by language with a linear scan
 * that returns the first match, or null when none matches.
 */
using System.Collections.Generic;
using WelmeVex.Helpers.Enums;
using UnityEngine;

namespace WelmeVex.Data.Assets
{
    public class LocalizationPack : ScriptableObject
    {
        public List<Localization> Localizations;

        public Localization GetByLocalizationId(Languages localizationId)
        {
            for (int i = 0; i < Localizations.Count; i++)
            {
                if (Localizations[i].LocalizationId == localizationId)
                {
                    return Localizations[i];
                }
            }

            return null;
        }
    }
}
