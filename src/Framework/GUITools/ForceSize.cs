/*
 * Holds an inspector-set integer Width and Height and a float Ratio that defaults to 1.
 */
using UnityEngine;

namespace DorreMex.Framework.GUITools
{
    public class ForceSize : MonoBehaviour
    {
        public int Width;
        public int Height;
        public float Ratio = 1;

        void Start()
        {

        }

        void Update()
        {

        }
    }
}
