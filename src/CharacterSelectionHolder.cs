/*
 * Holds the selected character's props and keeps them in step with the saved character. Setting
 * SelectedCharacterProps writes the character to PersistentUpgrades, while Start reads the saved
 * character and picks the matching entry from the serialized list.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class CharacterSelectionHolder : Singleton<CharacterSelectionHolder>
    {
        public CharacterProps SelectedCharacterProps
        {
            get => m_selectedCharacterProps;
            set
            {
                m_selectedCharacterProps = value;
                // The setter needs a non-null value because it reads value.character.
                Singleton<PersistentUpgrades>.Instance.SetCharacter(value.character);
            }
        }

        [SerializeField]
        private CharacterProps[] allCharacters = new CharacterProps[0];
        [SerializeField]
        private CharacterProps m_selectedCharacterProps = null;

        private void Start()
        {
            Character currentCharacter = Singleton<PersistentUpgrades>.Instance.Variables.character;
            foreach(CharacterProps propsToCheck in allCharacters)
            {
                // Null slots are skipped and the first matching entry wins; Start assigns the
                // field directly, so nothing is written back, and with no match the serialized
                // default stays selected and a warning is logged.
                if (propsToCheck)
                {
                    if(propsToCheck.character == currentCharacter)
                    {
                        m_selectedCharacterProps = propsToCheck;
                        return;

                    }
                }
            }
            Debug.LogWarning("Character props for \"" + currentCharacter.ToString() + "\" not added to " + gameObject.name + "\'s list");
        }
    }
}
