/*
 * Each effect is a new GameObject plus a small animator component that advances a timer every
 * frame and destroys its object when the timer ends. Ring draws a looped LineRenderer whose points
 * the animator rewrites each frame. Burst scales and fades a sprite of the procedurally drawn
 * disc. Explosion layers one burst under two rings. The material and the disc sprite are each
 * built once on first use and then shared by every effect, LavaBomb included.
 */
using UnityEngine;

namespace SquadKits.Util
{
    /// <summary>
    /// Throwaway effects spawned at a point: an expanding-and-fading ring, a filled burst,
    /// and a quick three-part blast for explosions. Everything is network-free and
    /// self-destructs, so they're safe to call from any client.
    /// </summary>
    public static class Fx
    {
        private static Material _mat;
        private static Sprite _disc;

        /// <summary>
        /// Created lazily and cached, so every ring shares one Sprites/Default material.
        /// </summary>
        public static Material Mat
        {
            get
            {
                if (_mat != null)
                {
                    return _mat;
                }
                _mat = new Material(Shader.Find("Sprites/Default"));
                return _mat;
            }
        }

        public static Sprite Disc
        {
            get
            {
                if (_disc != null)
                {
                    return _disc;
                }
                const int size = 64;
                var tex = new Texture2D(size, size, TextureFormat.RGBA32, false);
                for (int y = 0; y < size; y++)
                {
                    for (int x = 0; x < size; x++)
                    {
                        // d is the pixel centre's distance from the texture centre as a fraction
                        // of the half-width: 0 in the middle, 1 at the edge of the inscribed
                        // circle.
                        float d = Vector2.Distance(new Vector2(x + 0.5f, y + 0.5f),
                            new Vector2(size / 2f, size / 2f)) / (size / 2f);
                        // Alpha stays 1 out to d = 5/6, then falls to 0 at d = 1, giving a soft
                        // rim. For example, d = 0.9 gives (1 − 0.9) × 6 = 0.6, and corners beyond
                        // d = 1 clamp to transparent.
                        float a = Mathf.Clamp01((1f - d) * 6f);
                        tex.SetPixel(x, y, new Color(1f, 1f, 1f, a));
                    }
                }
                tex.Apply();
                // A centre pivot and 64 pixels per unit make the sprite exactly one world unit
                // across, so a scale of 2r draws a disc of radius r.
                _disc = Sprite.Create(tex, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f), size);
                return _disc;
            }
        }

        public static void Ring(Vector3 pos, float radius, Color color, float duration = 0.35f, float width = 0.35f)
        {
            var go = new GameObject("SquadKits_Ring");
            go.transform.position = pos;
            var lr = go.AddComponent<LineRenderer>();
            lr.material = Mat;
            lr.loop = true;
            // Local space lets the animator write points around the origin while the transform
            // carries the world position.
            lr.useWorldSpace = false;
            lr.positionCount = 40;
            lr.sortingOrder = 1000;
            go.AddComponent<RingAnim>().Init(lr, radius, color, duration, width);
        }

        public static void Burst(Vector3 pos, float radius, Color color, float duration = 0.25f)
        {
            var go = new GameObject("SquadKits_Burst");
            go.transform.position = pos;
            var sr = go.AddComponent<SpriteRenderer>();
            sr.sprite = Disc;
            sr.color = color;
            sr.sortingOrder = 999;
            go.AddComponent<BurstAnim>().Init(sr, radius, color, duration);
        }

        /// <summary>A three-beat explosion: hot globe, outer ring, inner ring.</summary>
        public static void Explosion(Vector3 pos, float radius)
        {
            Burst(pos, radius, new Color(1f, 0.55f, 0.1f, 0.7f), 0.3f);
            Ring(pos, radius, Palette.Fire, 0.35f, 0.4f);
            Ring(pos, radius * 0.6f, Palette.Lava, 0.25f, 0.25f);
        }

        private class RingAnim : MonoBehaviour
        {
            private LineRenderer lr;
            private float r, t, dur, w;
            private Color c;

            public void Init(LineRenderer lr, float r, Color c, float dur, float w)
            {
                this.lr = lr;
                this.r = r;
                this.c = c;
                this.dur = dur;
                this.w = w;
            }

            private void Update()
            {
                t += Time.deltaTime;
                float f = Mathf.Clamp01(t / dur);
                // Ease-out growth from 20% of the radius to full. At half the duration 1 − 0.5² =
                // 0.75, so the radius is 0.2r + 0.75 × 0.8r = 0.8r.
                float rr = Mathf.Lerp(r * 0.2f, r, 1f - (1f - f) * (1f - f));
                for (int i = 0; i < lr.positionCount; i++)
                {
                    // Points are spaced evenly around a full circle, and loop joins the last point
                    // back to the first.
                    float a = i / (float)lr.positionCount * Mathf.PI * 2f;
                    lr.SetPosition(i, new Vector3(Mathf.Cos(a) * rr, Mathf.Sin(a) * rr, 0f));
                }
                Color cc = c;
                cc.a *= 1f - f;
                lr.startColor = lr.endColor = cc;
                // Alpha fades linearly to zero while the line width shrinks to half its starting
                // value.
                lr.startWidth = lr.endWidth = w * (1f - f * 0.5f);
                if (f >= 1f)
                {
                    Destroy(gameObject);
                }
            }
        }

        private class BurstAnim : MonoBehaviour
        {
            private SpriteRenderer sr;
            private float r, t, dur;
            private Color c;

            public void Init(SpriteRenderer sr, float r, Color c, float dur)
            {
                this.sr = sr;
                this.r = r;
                this.c = c;
                this.dur = dur;
                // Calling Update here sets scale and colour before the sprite is first drawn,
                // instead of it showing one frame at default size and full colour.
                Update();
            }

            private void Update()
            {
                t += Time.deltaTime;
                float f = Mathf.Clamp01(t / dur);
                // The one-unit disc is scaled to a diameter that grows from 1.2r to 2r over the
                // duration.
                transform.localScale = Vector3.one * (r * 2f) * Mathf.Lerp(0.6f, 1f, f);
                Color cc = c;
                cc.a *= 1f - f;
                sr.color = cc;
                if (f >= 1f)
                {
                    Destroy(gameObject);
                }
            }
        }
    }
}
