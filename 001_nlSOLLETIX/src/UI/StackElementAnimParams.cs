using System;
using System.Collections.Generic;
using UnityEngine;

namespace nl.SOLLETIX.UI
{
    /// <summary>
    /// Class with editor settings for the variables read using our reflection
    /// </summary>
    [Serializable]
    public struct StackElementAnimParams
    {
        /// <summary>
        /// Names the animation that StackElement plays for this transition.
        /// </summary>
        public StackElement.StackAnimation transitionType;
        public float transitionTime;
        public float timeTillStart;
        public Transform target;
        /// <summary>
        /// These lists hold extra per-animation values whose meaning depends on transitionType.
        /// </summary>
        public List<bool> boolParams;
        public List<int> intParams;
        public List<float> floatParams;
        public List<Vector3> vectorParams;
        public List<string> stringParams;
    }
}
