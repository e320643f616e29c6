/*
 * Maps game event, location and ending ids to fixed achievement ids and passes them to
 * UnlockAchievement. Every method has Conditional("ENABLESTEAMWORKS"), so calls to them are
 * compiled out unless that symbol is defined where they are called. Some checks also read the Ink
 * story held by SaveManager, and the caravan check also reads the save's location and cycle.
 */
using System;
using System.Diagnostics;
using Ink.Runtime;
using UnityEngine;


namespace Mivitec
{
    public class Achievements : MonoBehaviour
    {
        public const string kSecretEndingOscar = "secret_ending_oscar";
        public const string kSecretEndingKlaus = "secret_ending_klaus";
        public const string kSecretEndingTariq = "secret_ending_tariq";
        public const string kDiscoverHara = "discover_hara";
        public const string kDiscoverPersarrey = "discover_persarrey";
        public const string kDiscoverWaveDancer = "discover_wave_dancer";
        public const string kDiscoverLongGate = "discover_long_gate";
        public const string kGetDog = "get_dog";
        public const string kRepairOscar = "repair_oscar";
        public const string kIntroMimiTheo = "intro_mimi_theo";
        public const string kCaravanComplete = "caravan_complete";
        public const string kLarsSettle = "lars_settle";
        public const string kReuniteTwins = "reunite_twins";
        public const string kMiriamFuneral = "miriam_funeral";

        /// <summary>
        /// All the other unlock methods route their ids through here. When ENABLESTEAMWORKS is
        /// undefined, the Conditional attribute removes the whole call, so even its arguments are
        /// not evaluated.
        /// </summary>
        [Conditional("ENABLESTEAMWORKS")]
        public static void UnlockAchievement(string id)
        {
        }

        [Conditional("ENABLESTEAMWORKS")]
        public static void UnlockDiscoverAchievement(string locationId)
        {
            // Location ids with no case fall through and unlock nothing; for example "anka" grants
            // no discovery achievement.
            switch (locationId)
            {
                case "hara":        UnlockAchievement(kDiscoverHara);       break;
                case "long_gate":   UnlockAchievement(kDiscoverLongGate);   break;
                case "persarrey":   UnlockAchievement(kDiscoverPersarrey);  break;
                case "wave_dancer": UnlockAchievement(kDiscoverWaveDancer); break;
            }
        }

        [Conditional("ENABLESTEAMWORKS")]
        public static void UnlockSecretEndingAchievement(string eventId)
        {
            // Only these three event ids count as secret endings; any other id is ignored.
            switch (eventId)
            {
                case "klaus_secret": UnlockAchievement(kSecretEndingKlaus);  break;
                case "oscar_retire": UnlockAchievement(kSecretEndingOscar);  break;
                case "tariq_martyr": UnlockAchievement(kSecretEndingTariq);  break;
            }
        }

        [Conditional("ENABLESTEAMWORKS")]
        public static void UnlockEventAchievement(string eventId, GameState state)
        {
            if (eventId == "dog_intro" && state == GameState.Win)
                return;

            switch (eventId)
            {
                case "tosuto_rimina":
                    UnlockAchievement(kGetDog);
                    return;
                case "oscar_damaged":
                case "tariq_repairs":
                case "bigbasilio_repairs":
                    // Any of these three repair events unlocks the achievement only once the Ink
                    // list variable date_oscar_repairs holds an item named oscar_fixed. An event
                    // that leaves Oscar unrepaired grants nothing.
                    InkList inkList1 = SaveManager.Instance.story.GetVariable<InkList>("date_oscar_repairs");
                    if (inkList1.ContainsItemNamed("oscar_fixed"))
                        UnlockAchievement(kRepairOscar);
                    return;
                case "theo_mimi":
                    UnlockAchievement(kIntroMimiTheo);
                    return;
                case "lars_bartow":
                    UnlockAchievement(kLarsSettle);
                    return;
                case "matilde_funeral":
                    UnlockAchievement(kReuniteTwins);
                    return;
                case "mimi_resolution":
                    UnlockAchievement(kMiriamFuneral);
                    return;
            }
        }

        [Conditional("ENABLESTEAMWORKS")]
        public static void UnlockCaravanAchievement(SaveManager save)
        {
            // The caravan achievement is checked only at location "anka" during cycle 5. Any other
            // place or cycle returns at once, without querying the story.
            if (!(save.CurrentLocation == "anka" && save.Cycle == 5))
                return;

            // The Ink function get_caravan_complete is evaluated with no arguments and its result
            // is cast to int; zero means the caravan is not complete.
            if ((int)save.story.story.EvaluateFunction("get_caravan_complete", Array.Empty<object>()) == 0)
                return;

            UnlockAchievement(kCaravanComplete);
        }
    }
}
