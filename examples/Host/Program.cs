/*
 * Starts the host by calling Scenes.Install, opening "Event Select" as the first scene and running
 * it with EngineHost.Run. It then reads the built hierarchy back by path and prints each event's
 * name, sign state and texts, the buttons found with whether they are enabled, and the currency
 * bar's texts. The printing relies on the names and nesting that FrontEndScenes creates.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using SimpleJSON;

namespace Host
{
    /// <summary>
    /// The start: plays the Unity player, which opens the first scene ("Event Select"), runs
    /// frames, then prints what the screen shows.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Scenes.Install();
            EngineHost.LoadFirstScene("Event Select");
            EngineHost.Run(60, 1 / 30f);

            PrintEventSelect();
            return 0;
        }

        static void PrintEventSelect()
        {
            JSONNode events = JSON.Parse(Resources.Load<TextAsset>("eventData").text)["events"];
            Transform signs = GameObject.Find("Event Select/signs").transform;

            Console.WriteLine();
            Console.WriteLine("EVENT SELECT");
            // Event i from the event data is paired with the i-th child of "signs", under that
            // child's own id.
            for (int i = 0; i < events.Count; i++)
            {
                string id = events[i]["id"].Value;
                Transform sign = signs.GetChild(i).Find(id + "/Sign");
                string state = SignState(sign);
                Console.WriteLine((i + 1) + ". " + events[i]["name"].Value + " [" + state + "]");
                if (state == "open")
                {
                    Console.WriteLine("   " + Text(sign, "sign_normal/description"));
                }
                Console.WriteLine("   progress: " + Text(sign, "sign_normal/progress"));
                string lockText = Text(sign, "sign_locked/rank_requirement");
                if (state == "locked" && lockText.Length > 0)
                {
                    Console.WriteLine("   lock: " + lockText);
                }
            }

            Console.WriteLine("Buttons: " + Shown("prev") + Shown("next") + Shown("select") + Shown("unlock")
                + Shown("pro shop") + Shown("rankings") + Shown("back"));

            Transform bar = GameObject.Find("Event Select/CurrencyBar").transform;
            Console.WriteLine("Energy " + Text(bar, "energy/text") + " (next in " + Text(bar, "energy/time")
                + "), bucks " + Text(bar, "cash/text") + ", bull chips " + Text(bar, "chips/text"));
        }

        /// <summary>
        /// The unlocked sprite is checked first, so a sign shows as "unlockable" whenever it is
        /// active, whatever the locked sprite is doing. A sign with neither sprite active is
        /// "open".
        /// </summary>
        static string SignState(Transform sign)
        {
            if (sign.Find("sign_unlocked").gameObject.activeSelf)
            {
                return "unlockable";
            }
            return sign.Find("sign_locked").gameObject.activeSelf ? "locked" : "open";
        }

        static string Text(Transform parent, string path)
        {
            // Shown as on screen: rich-text tags dropped, one line.
            string text = parent.Find(path).GetComponent<TextMesh>().text;
            // Tags are stripped and line breaks joined, so "<b>Rank 3</b>\nneeded" prints as "Rank
            // 3 needed". A null text gives an empty string.
            return text != null ? Regex.Replace(text, "<[^>]+>", "").Replace("\n", " ") : string.Empty;
        }

        // The button's name when it is shown, greyed out in brackets when disabled.
        static string Shown(string button)
        {
            // GameObject.Find returns only active objects, so the Unlock button hidden at build
            // time prints nothing here.
            GameObject go = GameObject.Find("Event Select/" + button);
            if (go == null)
            {
                return string.Empty;
            }
            // An enabled button prints as "[select] " and a disabled one as "(select) ".
            return go.GetComponent<GALBEVIA.FrontEnd.Button>().BtnEnabled ? "[" + button + "] " : "(" + button + ") ";
        }
    }
}
