/*
 * Holds one character tile's display state. Each property setter also shows or hides its marker
 * objects. On press, the tile sends the character to CharacterMenu.instance, which selects, buys
 * or opens an unlock prompt for it.
 */
using UnityEngine;
using UnityEngine.UI;
using Alrenix.Module.Character;
using Alrenix.StackJump.Gameplay;
using ArabicSupport;

namespace Alrenix.StackJump.UI
{
    public class CharacterMenuTile : MonoBehaviour
    {
        #region Member Declarations

        public Transform NewMark;
        public Transform SelectedMark;

        public Transform DropShadow;

        public Button MainButton;
        public Image RowBG;
        public Image BG;
        public Image PreviewImage;
        public Image PreviewFill;
        public Image InfoIcon;
        public Text NewText;

        public CharacterItem Character;

        public Transform BuyMark;
        public Text BuyText;
        
        private bool _isSelected;
        private bool _isNew;
        private bool _isUnlocked;
        private int _buyPrice;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                SelectedMark.gameObject.SetActive(value);
            }
        }

        public bool IsNew
        {
            get { return _isNew; }
            set
            {
                _isNew = value;
                if(NewMark != null)
                    NewMark.gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// The info icon is shown for a locked tile only while BuyPrice is 0 at the moment of
        /// setting, and the BuyPrice setter hides it again once a price is set.
        /// </summary>
        public bool IsUnlocked
        {
            get { return _isUnlocked; }
            set
            {
                _isUnlocked = value;
                if(InfoIcon != null)
                    InfoIcon.gameObject.SetActive(!value && BuyPrice == 0);
            }
        }

        /// <summary>
        /// A price is forced to 0 when currency is disabled. A priced tile's main button is not
        /// interactable, and the buy mark and its text are shown instead.
        /// </summary>
        public int BuyPrice
        {
            get { return _buyPrice; }
            set
            {
                int processedValue = GameManager.instance.currencyEnabled ? value : 0; //If the currency is disabled
                _buyPrice = processedValue;

                MainButton.interactable = _buyPrice == 0;
                BuyMark.gameObject.SetActive(_buyPrice != 0);

                if (_buyPrice != 0)
                {
                    BuyText.text = _buyPrice.ToString();
                    if (InfoIcon != null) { InfoIcon.gameObject.SetActive(false); }
                }
            }
        }
        #endregion Member Declarations
        #region Handlers

        /// <summary>
        /// The press always reaches OnCharacterPress first, so the tap counter is updated or reset.
        /// Then unlocked tiles are selected, locked tiles with no price open a challenge prompt,
        /// and priced tiles try to buy. A locked tile with no Character does nothing.
        /// </summary>
        public void OnPress()
        {
            CharacterMenu.instance.OnCharacterPress(Character);
            
            if(IsUnlocked)
            {
                CharacterMenu.instance.SetCharacter(Character);
            }
            else if(Character != null)
            {
                if(BuyPrice == 0)
                {
                    ChallengePopup.instance.OpenPrompt(Character);
                }
                else
                {
                    CharacterMenu.instance.BuyCharacter(Character, BuyPrice);
                }
            }
        }

        #endregion Handlers
    }
}
