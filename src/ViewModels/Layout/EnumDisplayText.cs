/*
 * Builds the display text of each Reasons value once, and the reverse map from text back to value,
 * so a picker's chosen string can be turned back into a Reasons.
 */
using System.Collections.Generic;
using System.Linq;
using EvnoTor.Routes.Mobile.Resources;

namespace EvnoTor.Routes.Mobile.ViewModels.Layout
{
    /// <summary>
    /// The texts shown for enum values, and the reverse map for pickers.
    /// </summary>
    public class EnumDisplayText
    {
        private static EnumDisplayText _instance;

        /// <summary>
        /// The instance is created on the first call and reused after that.
        /// </summary>
        public static EnumDisplayText GetInstance() => _instance ?? (_instance = new EnumDisplayText());

        private EnumDisplayText()
        {
            // The texts are copied from Language when the instance is built; later calls return
            // these same strings.
            ReasonsDisplayText = new Dictionary<Reasons, string>
            {
                { Reasons.UpdateClient, Language.UpdateClient },
                { Reasons.NotVisited, Language.ClientNotVisited },
                { Reasons.VisitedWithoutPicking, Language.ClientVisitedWithoutPicking },
                { Reasons.DemandsComercial, Language.DemandsComercial },
                { Reasons.PresentedOffers, Language.PresentedOffers }
            };
            // The reverse map needs distinct texts: ToDictionary throws if two reasons translate
            // to the same string.
            PickReasonsDisplayText = ReasonsDisplayText.ToDictionary(r => r.Value, r => r.Key);
        }

        public Dictionary<Reasons, string> ReasonsDisplayText { get; }

        public Dictionary<string, Reasons> PickReasonsDisplayText { get; }
    }
}
