/*
 * While holdButton.IsPressed, charge grows by elapsed seconds up to maxCharge; otherwise it decays
 * toward zero. Charge and Release both map the current charge onto demoObject's uniform scale and
 * a blue-to-red color, and Spin adds charge to the rotation speed every frame.
 */
using UnityEngine;

namespace Solbetor.ExtInput
{
    public class HoldButtonDemo : MonoBehaviour
    {
        public YuInTouchHoldButton holdButton;
        public Transform demoObject;

        public float maxCharge = 3f;
        public float spinSpeed = 100f;

        float charge;

        Renderer rend;

        void Start()
        {
            rend = demoObject.GetComponent<Renderer>();
        }

        void Update()
        {
            if (holdButton.IsPressed)
            {
                Charge();
            }
            else
            {
                Release();
            }

            Spin();
        }

        void Charge()
        {
            charge += Time.deltaTime;
            charge = Mathf.Clamp(charge, 0, maxCharge);

            float size = 1 + charge;

            demoObject.localScale = new Vector3(size, size, size);

            float t = charge / maxCharge;

            rend.material.color = Color.Lerp(Color.blue, Color.red, t);
        }

        void Release()
        {
            // Lerping by deltaTime·5 removes about 5·dt of the remaining charge per frame, an
            // exponential decay that approaches zero without reaching it exactly.
            charge = Mathf.Lerp(charge, 0, Time.deltaTime * 5f);

            float size = 1 + charge;

            demoObject.localScale = new Vector3(size, size, size);

            float t = charge / maxCharge;

            rend.material.color = Color.Lerp(Color.blue, Color.red, t);
        }

        void Spin()
        {
            // At a full charge of 3 the speed is 100 + 900 = 1000 degrees per second.
            float currentSpeed = spinSpeed + charge * 300f;

            demoObject.Rotate(Vector3.up * currentSpeed * Time.deltaTime);
        }
    }
}
