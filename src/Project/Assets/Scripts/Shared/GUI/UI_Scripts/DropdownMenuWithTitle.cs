using UnityEngine;
using UnityEngine.UI;

namespace View
{
    [RequireComponent(typeof (Dropdown))]
    public class DropdownMenuWithTitle : MonoBehaviour
    {
        private Dropdown dropdownInstance;

        /// <summary>
        /// Looked up once and cached. RequireComponent keeps a Dropdown on this object, so the
        /// lookup has one to find.
        /// </summary>
        public Dropdown DropdownComponent
        {
            get
            {
                if (dropdownInstance == null)
                {
                    dropdownInstance = GetComponent<Dropdown>();
                }

                return dropdownInstance;
            }
        }

        public bool SelectedValueIsNotTitle
        {
            get { return DropdownComponent.value != 0; }
        }

        /**
         * This method should not work when the DropdownMenuWithTitle is set to
         * the select the first dropdown item, because this will be the title.
         */
        public int RectifiedSelectedValue
        {
            // Option 0 is the inserted title, so real options start at 1: value 3 gives 2. If the
            // title is selected this gives -1.
            get { return DropdownComponent.value - 1; }
        }

        public void Initialize(string title)
        {
            // Each call inserts one more entry at index 0 and selects it.
            DropdownComponent.options.Insert(0, new Dropdown.OptionData(title));
            DropdownComponent.value = 0;
            // Needed because setting value to 0 when it is already 0 does not redraw the caption.
            DropdownComponent.RefreshShownValue();
        }
    }
}
