// Program-side reading of what the stand-in components keep (not a Unity class): one line a
// component, for a program that prints the screen (texts, sprites, values, what plays).
using System.Globalization;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
    public static class Inspector
    {
        /// <summary>What a component shows, e.g. `text "Play"`, `image GoldIcon`, `slider 3/10`, `animator Play=true`; null when it shows nothing.</summary>
        public static string Describe(Component component)
        {
            switch (component)
            {
                case TMPro.TMP_Text t: return "text \"" + t.text + "\"" + Colour(t.color);
                case TMPro.TMP_Dropdown d: return "dropdown [" + string.Join(", ", d.options.Select(o => o.text)) + "] selected " + d.value;
                case Image i:
                    return "image " + (i.sprite != null ? i.sprite.name : "none") + Colour(i.color) + (i.fillAmount < 1f ? " fill " + Number(i.fillAmount) : "")
                        + (i.material != null ? " material " + i.material.name : "");
                case Slider s: return "slider " + Number(s.value) + "/" + Number(s.maxValue);
                case Button b: return b.Interactable ? "button" : "button (not interactable)";
                case CanvasGroup g: return g.alpha < 1f ? "alpha " + Number(g.alpha) : null;
                case TextMesh m: return "text \"" + m.text + "\"";
                case SpriteRenderer r: return "sprite " + (r.sprite != null ? r.sprite.name : "none");
                case Animator a: return "animator " + a.Describe();
                case Camera c: return c.drawn != null ? "camera image " + c.drawn : null;
                case Rigidbody r: return "rotation " + string.Join(",", new[] { r.rotation.eulerAngles.x, r.rotation.eulerAngles.y, r.rotation.eulerAngles.z }.Select(Number));
                case CanvasScaler s: return "match width or height " + Number(s.matchWidthOrHeight);
                case ParticleSystem p: return p.isPlaying ? "particles playing" : "particles stopped";
                case PlayMakerFSM f: return f.Fsm.ActiveState != null ? "fsm " + f.FsmName + " in " + f.ActiveStateName : null;
                case AudioSource a: return "audio " + (a.isPlaying ? "playing " + a.clip.name + (a.loop ? " (loop)" : "") + ", " : "") + "volume " + Number(a.volume);
                default: return null;
            }
        }

        static string Number(float value) => value.ToString("0.##", CultureInfo.InvariantCulture);

        static string Colour(Color c) =>
            c.r == 1f && c.g == 1f && c.b == 1f && c.a == 1f ? "" : " colour " + string.Join(",", new[] { c.r, c.g, c.b, c.a }.Select(Number));
    }
}
