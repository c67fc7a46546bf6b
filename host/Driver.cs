// Drives the stand-in player as a person would: mouse taps and drags at world points, button
// clicks by path, waiting, and a listing of the scene. The start program and the tests share it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Driver
    {
        /// <summary>The length of one frame, in seconds.</summary>
        public const float Dt = 0.02f;

        public static void Frame() => PlayerLoop.Frame(Dt);

        public static void Wait(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f; t += Dt) Frame();
        }

        public static void Tap(float x, float y, int button = 0)
        {
            Input.mousePosition = new Vector3(x, y, 0);
            Input.SetMouseButton(button, true);
            Frame();
            Input.SetMouseButton(button, false);
            Frame();
        }

        public static void Drag(float x1, float y1, float x2, float y2, int steps = 10)
        {
            Input.mousePosition = new Vector3(x1, y1, 0);
            Input.SetMouseButton(0, true);
            Frame();
            for (int i = 1; i <= steps; i++)
            {
                Input.mousePosition = new Vector3(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps, 0);
                Frame();
            }
            Input.SetMouseButton(0, false);
            Frame();
        }

        /// <summary>Clicks the Button at path and runs a frame; false when there is none or it is
        /// not clickable.</summary>
        public static bool Click(string path)
        {
            GameObject go = Find(path);
            Button b = go == null ? null : go.GetComponent<Button>();
            if (b == null || !b.Click()) return false;
            Frame();
            return true;
        }

        /// <summary>The object at path: segments split by '/', each a child's name or index; the
        /// first names a root of the scene.</summary>
        public static GameObject Find(string path)
        {
            string[] seg = path.Split('/');
            Transform cur = null;
            foreach (string s in seg)
            {
                Transform next = null;
                int count = cur == null ? PlayerLoop.Roots.Count : cur.childCount;
                for (int i = 0; i < count && next == null; i++)
                {
                    Transform c = cur == null ? PlayerLoop.Roots[i].transform : cur.GetChild(i);
                    if (c.gameObject.name == s) next = c;
                }
                if (next == null && int.TryParse(s, out int idx) && idx >= 0 && idx < count)
                {
                    next = cur == null ? PlayerLoop.Roots[idx].transform : cur.GetChild(idx);
                }
                if (next == null) return null;
                cur = next;
            }
            return cur == null ? null : cur.gameObject;
        }

        /// <summary>The active objects under path (or the whole scene), one a line: name, world
        /// position, Text, sprite name, collider layer and animator values.</summary>
        public static string Show(string path = "")
        {
            StringBuilder sb = new StringBuilder();
            if (string.IsNullOrEmpty(path))
            {
                foreach (GameObject go in PlayerLoop.Roots) Show(go, 0, sb);
            }
            else
            {
                GameObject go = Find(path);
                if (go == null) return "no object at " + path + "\n";
                Show(go, 0, sb);
            }
            return sb.ToString();
        }

        static void Show(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.activeSelf) return;
            Vector3 p = go.transform.position;
            sb.Append(' ', depth * 2).Append(go.name).Append(string.Format(CultureInfo.InvariantCulture, " ({0:0.##}, {1:0.##})", p.x, p.y));
            Text t = go.GetComponent<Text>();
            if (t != null && t.text != "") sb.Append(" text=\"").Append(t.text.Replace("\n", "\\n")).Append('"');
            Image im = go.GetComponent<Image>();
            if (im != null && im.sprite != null) sb.Append(" sprite=").Append(im.sprite.name);
            if (im != null && im.fillAmount < 1) sb.Append(string.Format(CultureInfo.InvariantCulture, " fill={0:0.###}", im.fillAmount));
            SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
            if (sr != null && sr.sprite != null) sb.Append(" sprite=").Append(sr.sprite.name);
            BoxCollider2D col = go.GetComponent<BoxCollider2D>();
            if (col != null && col.enabled) sb.Append(" layer=").Append(LayerMask.LayerToName(go.layer));
            Animator an = go.GetComponent<Animator>();
            if (an != null) foreach (KeyValuePair<string, object> v in an.Values) sb.Append(' ').Append(v.Key).Append('=').Append(v.Value);
            sb.Append('\n');
            for (int i = 0; i < go.transform.childCount; i++) Show(go.transform.GetChild(i).gameObject, depth + 1, sb);
        }
    }
}
