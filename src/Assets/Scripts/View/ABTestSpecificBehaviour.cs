/*
 * Switches two sets of scene objects on whether every listed A/B test is active: the first set
 * turns on when all are, the second when any is not. The objects change only when Reload is
 * called.
 */
using UnityEngine;

namespace View
{
    public class ABTestSpecificBehaviour : MonoBehaviour
    {
        [SerializeField] private GameObject[] enableOnABTestsActive = null;
        [SerializeField] private GameObject[] disableOnABTestsActive = null;

        [SerializeField] private string[] abTests = null;

        public void Reload()
        {
            // Starts true, so an empty test list counts as all active; the loop stops at the first
            // inactive test.
            bool allABTestsActive = true;

            foreach (var activeABTest in abTests)
            {
                if (!ABTests.IsActive(activeABTest))
                {
                    allABTestsActive = false;
                    break;
                }
            }

            foreach (var objToEnable in enableOnABTestsActive)
            {
                objToEnable.SetActive(allABTestsActive);
            }

            foreach (var objToDisable in disableOnABTestsActive)
            {
                objToDisable.SetActive(!allABTestsActive);
            }
        }
    }
}
