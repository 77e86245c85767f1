/*
 * Holds one theme tile's images, marks and Theme. Setting IsSelected, IsNew or IsUnlocked toggles
 * the matching marker object. OnPress forwards to the static CharacterThemeMenu.instance: unlocked
 * tiles apply their theme, and locked tiles with a theme open a prompt.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alrenix.StackJump.UI
{
    public class CharacterThemeMenuTile : MonoBehaviour
    {

        public Transform NewMark;
        public Transform SelectedMark;
        public Transform DropShadow;
        public Image RowBG;
        public Image BG;
        public Image PreviewImage;
        public Image PreviewFill;
        public Image InfoIcon;
        public Text NewText;

        public Themes.Theme Theme;

        bool _isSelected;
        bool _isNew;
        bool _isUnlocked;

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                // SelectedMark must be assigned. NewMark and InfoIcon are checked for null.
                SelectedMark.gameObject.SetActive(value);
            }
        }

        public bool IsNew
        {
            get
            {
                return _isNew;
            }
            set
            {
                _isNew = value;
                if (NewMark != null)
                {
                    NewMark.gameObject.SetActive(value);
                }
            }
        }

        public bool IsUnlocked
        {
            get
            {
                return _isUnlocked;
            }
            set
            {
                _isUnlocked = value;
                if (InfoIcon != null)
                {
                    // The info icon is visible only while the tile is locked.
                    InfoIcon.gameObject.SetActive(!value);
                }
            }
        }

        public void OnPress()
        {
            // OnThemePress runs before any selection or prompt, whatever the lock state.
            CharacterThemeMenu.instance.OnThemePress(Theme);
            if (IsUnlocked == true)
            {
                CharacterThemeMenu.instance.SetTheme(Theme);
            }
            else
            {
                if (Theme != null)
                {
                    CharacterThemeMenu.instance.OpenPrompt(Theme);
                }
            }
        }

    }


}
