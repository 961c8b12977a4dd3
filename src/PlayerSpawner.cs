/*
 * In Awake, creates the character prefab chosen in the CharacterSelectionHolder singleton at the
 * serialized spawnPosition, with no rotation and no parent.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class PlayerSpawner : MonoBehaviour
    {
        [SerializeField] private Vector2 spawnPosition;

        private void Awake()
        {
            Instantiate(Singleton<CharacterSelectionHolder>.Instance.SelectedCharacterProps.characterPrefab, spawnPosition, Quaternion.identity);
        }
    }
}
