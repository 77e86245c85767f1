/*
 * A ScriptableObject asset created from the editor menu that holds the revive UI prefab.
 */
using UnityEngine;

namespace Alrenix.Module.Revive
{
	[CreateAssetMenu(fileName = "ReviveUI1", menuName = "Alrenix Template/ReviveUI")]
	public class ReviveUIData : ScriptableObject
	{
		[Header("UI Prefab")] [SerializeField] public GameObject UIPrefab;
	}
}
