// Noname_LetsPlay's spline part (007): a small closed track in a SplineContainer and a follower riding it.
using Modules.Splines;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Splines;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// A closed circle of radius 5 from four knots, a follower on the same object (it finds the
        /// container itself), and a cart whose pose the follower's event sets each frame.
        /// </summary>
        static partial void BuildLetsPlaySplines()
        {
            const float radius = 5f, handle = radius * 0.5523f;
            var spline = new Spline(4, true);
            for (int i = 0; i < 4; i++)
            {
                float angle = i * Mathf.PI / 2f;
                var position = new Vector3(radius * Mathf.Cos(angle), 0f, radius * Mathf.Sin(angle));
                var forward = new Vector3(-Mathf.Sin(angle), 0f, Mathf.Cos(angle));
                spline.Add(new BezierKnot(position, new float3(0f, 0f, -handle), new float3(0f, 0f, handle),
                    Quaternion.LookRotation(forward, Vector3.up)), TangentMode.Broken);
            }

            var cart = new GameObject("Spline Cart");
            var track = new GameObject("Spline Track");
            track.SetActive(false);
            track.transform.position = new Vector3(0f, 0.5f, 20f);
            track.AddComponent<SplineContainer>().Spline = spline;
            var follower = track.AddComponent<BeldeVioSplineFollower>();
            follower.OnPoseUpdated.AddListener(cart.transform.SetPositionAndRotation);
            track.SetActive(true);
        }
    }
}
