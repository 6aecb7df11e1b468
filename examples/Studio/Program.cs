using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using TMPro;
using UnityEngine;

/// <summary>
/// Does Unity's part for the studio: loads its scene, wakes it and runs its frames at 50 fps for the seconds given
/// (3 by default, 0 until Ctrl+C), printing each text of the scene at start and whenever it changes.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 3f;
        bool stopped = false;
        Console.CancelKeyPress += (sender, e) => e.Cancel = stopped = true;
        StudioScene scene = new StudioScene();
        scene.root.SetActive(true);
        Dictionary<TMP_Text, string> shown = new Dictionary<TMP_Text, string>();
        Stopwatch clock = Stopwatch.StartNew();
        for (int frame = 1; !stopped && (seconds <= 0f || frame <= seconds * 50f); frame++)
        {
            StandInHost.RunFrame(0.02f);
            foreach (TMP_Text text in scene.root.GetComponentsInChildren<TMP_Text>(true))
            {
                if (shown.TryGetValue(text, out string before) ? before != text.text : text.text != "")
                {
                    shown[text] = text.text;
                    Console.WriteLine(Path(text.transform) + (text.gameObject.activeInHierarchy ? ": " : " (hidden): ") + text.text);
                }
            }
            Thread.Sleep(Math.Max(0, (int)(frame * 20 - clock.ElapsedMilliseconds)));
        }
        scene.Dispose();
    }

    static string Path(Transform transform) => transform.parent == null ? transform.name : Path(transform.parent) + "/" + transform.name;
}
