// The player: runs the scene frame by frame, in step with the clock, and reads one command a
// line from standard input: wait SECONDS, click PATH, key NAME, focus true|false, show [PATH].
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        Console.OutputEncoding = Encoding.UTF8;
        Scene.Build();
        Stopwatch pClock = Stopwatch.StartNew();
        float fStart = Time.time;
        string strLine;
        while ((strLine = Console.ReadLine()) != null)
        {
            string[] v = strLine.Trim().Split(' ', 2);
            string strArg = v.Length > 1 ? v[1].Trim() : "";
            try
            {
                Run(v[0], strArg, pClock, fStart);
            }
            catch (FormatException)
            {
                Console.WriteLine("cannot read " + strLine);
            }
        }
    }

    private static void Run(string strCommand, string strArg, Stopwatch pClock, float fStart)
    {
        switch (strCommand)
        {
            case "wait":
                float fEnd = Time.time + float.Parse(strArg, CultureInfo.InvariantCulture);
                while (Time.time < fEnd - Time.deltaTime / 2)
                {
                    Host.Frame();
                    int nAhead = (int)((Time.time - fStart) * 1000 - pClock.ElapsedMilliseconds);
                    if (nAhead > 0)
                    {
                        System.Threading.Thread.Sleep(nAhead);
                    }
                }
                break;
            case "click":
                if (!Scene.Click(strArg))
                {
                    Console.WriteLine("no active button at " + strArg);
                }
                break;
            case "key":
                if (!Enum.TryParse(strArg, out KeyCode key))
                {
                    throw new FormatException();
                }
                Host.PressKey(key);
                break;
            case "focus":
                Host.SendAll("OnApplicationFocus", bool.Parse(strArg));
                break;
            case "show":
                foreach (string strPath in strArg == "" ? new[] { "Canvas", "GameScene" } : new[] { strArg })
                {
                    Transform t = Scene.Find(strPath);
                    if (t == null)
                    {
                        Console.WriteLine("nothing at " + strPath);
                    }
                    else
                    {
                        Show(t, 0, !strPath.StartsWith("Canvas"));
                    }
                }
                break;
            case "":
                break;
            default:
                Console.WriteLine("unknown command " + strCommand);
                break;
        }
    }

    private static void Show(Transform t, int nDepth, bool bWorld)
    {
        if (!t.gameObject.activeSelf)
        {
            return;
        }
        StringBuilder s = new StringBuilder(new string(' ', nDepth * 2) + t.name);
        Text pText = t.GetComponent<Text>();
        if (pText != null)
        {
            s.Append(" \"" + pText.text.Replace("\n", "\\n") + "\"");
        }
        if (t.GetComponent<Button>() != null)
        {
            s.Append(" [button]");
        }
        Image pImage = t.GetComponent<Image>();
        if (pImage != null && pImage.fillAmount < 1)
        {
            s.Append(string.Format(CultureInfo.InvariantCulture, " fill={0:F2}", pImage.fillAmount));
        }
        if (bWorld)
        {
            s.Append(" at " + t.position);
        }
        Console.WriteLine(s);
        for (int i = 0; i < t.childCount; i++)
        {
            Show(t.GetChild(i), nDepth + 1, bWorld);
        }
    }
}
