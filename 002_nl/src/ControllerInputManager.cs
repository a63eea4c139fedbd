/*
 * Each frame, reads the configured Unity input axes, turns each one into a pressed flag by
 * comparing it with its threshold, and writes that flag into the linked InputState under the
 * mapped button. Nothing is written while mobile input is enabled or no InputState is set.
 */
using UnityEngine;

public class ControllerInputManager : MonoBehaviour
{
    [SerializeField]
    private InputState controlledInputState;

    [SerializeField]
    private InputAxisState[] inputs;

    [System.Serializable]
    private struct InputAxisState
    {
        public string axisName;
        public float offValue;
        public Buttons button;
        public Condition condition;

        internal bool value
        {
            get
            {
                // Example: with offValue 0.5 and GreaterThan, an axis reading of 0.7 gives true. A
                // condition other than GreaterThan or LessThan falls through to false.
                float axisValue = Input.GetAxis(axisName);
                switch (condition)
                {
                    case Condition.GreaterThan:
                        return axisValue > offValue;
                    case Condition.LessThan:
                        return axisValue < offValue;
                }
                return false;
            }
        }
    }

    [SerializeField] private bool useMobileInput;

    private void Update()
    {
        if (controlledInputState == null)
        {
            return;
        }


        // There are no braces here, so the foreach is the whole body of this if.
        if (!useMobileInput)

            foreach (var inputAxisState in inputs)
            {
                controlledInputState.SetButtonValue(inputAxisState.button, inputAxisState.value);
            }
    }

    /// <summary>
    /// Swaps the InputState that Update writes to at runtime. Passing null stops all writes.
    /// </summary>
    public void SetInputState(InputState state)
    {
        controlledInputState = state;
    }
}
