// Stand-in for DOTween (Demigiant), written for this project from its callers: DOTween.To and the
// hidden "[DOTween]" object whose Update advances every live tween by Time.deltaTime.
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public class DOTween
    {
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return new TweenerCore<float, float, FloatOptions>(null, null, setter, startValue, endValue, duration, Lerp);
        }

        internal static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        internal static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            return a + (b - a) * t;
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * t;
        }
    }
}

namespace DG.Tweening.Core
{
    public class DOTweenComponent : MonoBehaviour
    {
        private static DOTweenComponent instance;
        private readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween tween)
        {
            if (instance == null)
            {
                GameObject go = new GameObject("[DOTween]");
                // Hidden from the hierarchy here; the library's own [DOTween] object appears in
                // the hierarchy under DontDestroyOnLoad.
                go.hideFlags = HideFlags.HideInHierarchy;
                DontDestroyOnLoad(go);
                instance = go.AddComponent<DOTweenComponent>();
            }
            instance.tweens.Add(tween);
        }

        private void Update()
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.active)
                {
                    tween.Advance(Time.deltaTime);
                }
            }
            tweens.RemoveAll(t => !t.active);
        }

        private void OnDestroy()
        {
            foreach (Tween tween in tweens)
            {
                tween.active = false;
            }
        }
    }
}
