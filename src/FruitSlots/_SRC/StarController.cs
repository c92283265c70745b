/*
 * Flies a star image with a trail from one point to another along a quadratic Bezier arc over
 * TimePlayAnim seconds, then hides it. Play sets a raised control point and runs the path;
 * ChangeActive(false) clears the trail at once and deactivates the object 0.7 s later.
 */
using SolreTec.Common.Tools.Pool;
using ZalmeNo.Base;
using ZalmeNo.Path;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace FruitSlots._SRC
{
    public class StarController : MonoBehaviourExt
    {
        private Vector3 _controlPoint;
        public Image circleImage;
        public TrailRenderer trailRenderer;
        public float TimePlayAnim = 0.6f;

        public void ChangeActive(bool value)
        {
            if (value)
            {
                gameObject.SetActive(true);
                trailRenderer.enabled = true;
                circleImage.enabled = true;
            }
            else
            {
                // The trail is cleared before it is disabled, so a later flight does not start
                // with the old trail.
                trailRenderer.Clear();
                trailRenderer.enabled = false;
                circleImage.enabled = false;
                Path = new CPath()
                    .Wait(0.7f)
                    .Action(() => gameObject.SetActive(false));
            }
        }

        public void Play(Vector3 from, Vector3 to)
        {
            ChangeActive(true);
            // The arc height is a random 0.2 to 0.5 times the x plus y distance: from (0,0,0) to
            // (4,2,0) the distance is 6, so the control point sits 1.2 to 3.0 above the midpoint
            // (2,1,0).
            var lift = Random.Range(0.2f, 0.5f) * (Mathf.Abs(to.x - from.x) + Mathf.Abs(to.y - from.y));
            SetControlPoint(0.5f * (from + to) + new Vector3(0f, lift, 0f));
            Path = CPath.Create()
                .EasingLinear(TimePlayAnim, 0, 1, t => UpdatePosition(from, to, t))
                .Action(() => ChangeActive(false));
        }

        public void UpdatePosition(Vector3 startPos, Vector3 controlPoint, Vector3 targetPos, float t)
        {
            transform.position = Bezier(startPos, controlPoint, targetPos, t);
        }
        public void UpdatePosition(Vector3 startPos, Vector3 targetPos, float t)
        {
            transform.position = Bezier(startPos, _controlPoint, targetPos, t);
        }

        public void SetControlPoint(Vector3 controlPoint)
        {
            _controlPoint = controlPoint;
        }

        private Vector3 Bezier(Vector3 p0, Vector3 p1, Vector3 p2, float t)
        {
            float u = 1 - t;
            // Quadratic Bezier: t=0 gives p0, t=1 gives p2, and t=0.5 gives 0.25·p0 + 0.5·p1 +
            // 0.25·p2.
            return u * u * p0 + 2 * u * t * p1 + t * t * p2;
        }
    }
}
