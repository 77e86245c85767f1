/*
 * Applies a visual theme and a player character to the scene and answers queries about the active
 * theme. Start saves the camera position, then changeTheme picks the theme at currentThemeIdx (or
 * testTheme when set) and runs setThemeAndCharacter. That coroutine calls setTheme and
 * setCharacter. setTheme rebuilds the environment and camera children, recolors UI, skybox, fog
 * and materials, and records currentTheme and currentThemeIdx, which the getters and block pickers
 * read.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Alrenix.Module.Character;
using Alrenix.Module.Challenge;
using Alrenix.StackJump.Gameplay;
using Alrenix.StackJump.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Alrenix.StackJump.Themes
{
	public class ThemeBuilder : MonoBehaviour
	{
		public static ThemeBuilder instance;
		public Theme[] themes;
		public int themeChangeFrequency;
		public bool selectInOrder;
		public Theme testTheme;
		public bool enablePlatformMirrors;
		public Camera mainCamera;
		public Text scoreCounter;
		public Text scoreIndicator;
		public SpriteRenderer[] scoreImages;
		public SpriteRenderer[] scoreImagesShadow;
		public ParticleSystem[] scoreParticles;
		public Graphic[] uiColor;
		public Transform environmentContainer;
		/// <summary>
		/// Set only by setTheme; getPlatformMaterial and the block pickers dereference it, so
		/// setTheme must have run first.
		/// </summary>
		private Theme currentTheme;
		private int currentThemeIdx;
		private int numberOfRuns;
		public CharacterItem currentChar;
		private Vector3 defaultCameraPosition;
		/// <summary>
		/// Block returned by the previous multi-block draw, kept so the same block is not handed
		/// out twice in a row.
		/// </summary>
		private GameObject lastBlock;

		private void Awake()
		{
			instance = this;
		}

		private void Start()
		{
			// Saved before the first changeTheme because setTheme places camera children as
			// offsets from this position.
			defaultCameraPosition = Camera.main.transform.position;
			changeTheme();
			if (CharacterThemeMenu.instance) setTheme(CharacterThemeMenu.instance.SelectedTheme);
		}

		/// <summary>
		/// Resolves a character in this order: the given one, then the menu selection, then a
		/// random one when doChar is set. With no character and doChar false it returns before
		/// changing anything. Otherwise the character's category becomes the theme index, e.g.
		/// CategoryInt 5 with three themes clamps to 2.
		/// </summary>
		public void handleTheme(bool doChar = true, bool doTheme = true, CharacterItem specific = null)
		{
			CharacterItem c = specific;
			if (c == null)
			{
				CharacterItem selectedCharacter = CharacterMenu.instance.GetSelectedCharacter();
				if (selectedCharacter == null)
				{
					if (doChar)
					{
						c = CharacterMenu.instance.GetRandomCharacter();
					}
					else
					{
						return;
					}
				}
				else
				{
					c = selectedCharacter;
				}
			}

			if (doTheme)
			{
				currentThemeIdx = c.CategoryInt;
				currentThemeIdx = Mathf.Clamp(currentThemeIdx, 0, themes.Length - 1);
			}
			changeTheme(doChar, doTheme, c);
		}

		private void changeTheme(
			bool doChar = true,
			bool doTheme = true,
			CharacterItem specificChar = null)
		{
			Theme theme;
			// While a testTheme is assigned it overrides the indexed list, so the index chosen in
			// handleTheme has no visible effect.
			if (!testTheme)
			{
				theme = themes[currentThemeIdx];
			}
			else
			{
				theme = testTheme;
			}

			StartCoroutine(setThemeAndCharacter(theme, doChar, doTheme, specificChar));
		}

		private IEnumerator setThemeAndCharacter(
			Theme t,
			bool doChar,
			bool doTheme,
			CharacterItem specificChar)
		{
			if (doTheme)
			{
				setTheme(t);
			}

			if (doChar)
			{
				setCharacter(specificChar);
			}

			yield return null;
		}

		public void setTheme(Theme t)
		{
			if (t == null)
			{
				t = GetRandomAvailableTheme();
			}

			Debug.Log("Set theme to " + t.name);
			currentTheme = t;
			// IndexOf gives -1 for a theme missing from themes; Max turns that into 0, so getTheme
			// and ThemeString stay in range.
			currentThemeIdx = Mathf.Max(0, System.Array.IndexOf(themes, t));
			for (var idx = 0; idx < environmentContainer.childCount; ++idx)
			{
				Destroy(environmentContainer.GetChild(idx).gameObject);
			}

			for (var idx = 0; idx < mainCamera.transform.childCount; ++idx)
			{
				Destroy(mainCamera.transform.GetChild(idx).gameObject);
			}

			for (var i = 0; i < t.environmentObjects.Length; i++)
			{
				if (t.environmentObjects[i] != null)
					Instantiate(t.environmentObjects[i], 
					environmentContainer);
			}

			for (var i = 0; i < t.cameraObjects.Length; i++)
			{
				if (t.cameraObjects[i] != null)
				{
					var go = Instantiate(t.cameraObjects[i], mainCamera.transform);
					// Turns the prefab's world position into an offset from the starting camera,
					// so the object keeps its authored place relative to the camera.
					go.transform.localPosition = t.cameraObjects[i].transform.position - defaultCameraPosition;
				}
			}

			scoreCounter.color = t.scoreCounterColor;
			scoreCounter.GetComponent<Shadow>().effectColor = t.scoreCounterShadowColor;
			scoreCounter.GetComponent<Outline>().effectColor = t.scoreCounterShadowColor;
			scoreIndicator.color = t.scoreCounterColor;
			scoreIndicator.GetComponent<Shadow>().effectColor = t.scoreCounterShadowColor;
			scoreIndicator.GetComponent<Outline>().effectColor = t.scoreCounterShadowColor;
			// Sprites and particles get fully opaque copies of the theme colors, while the uiColor
			// graphics below keep their own alpha.
			var scoreColor = t.scoreCounterColor;
			scoreColor.a = 1;
			var shadowColor = t.scoreCounterShadowColor;
			shadowColor.a = 1;
			var levelCompleteColor = t.levelCompleteColor;
			levelCompleteColor.a = 1;
			foreach (var spriteRenderer in scoreImages)
				if (spriteRenderer != null)
					spriteRenderer.color = scoreColor;
			foreach (var pe in scoreParticles)
				if (pe != null)
					pe.startColor = scoreColor;
			foreach (var spriteRenderer in scoreImagesShadow)
				if (spriteRenderer != null)
					spriteRenderer.color = shadowColor;
			foreach (var gfx in uiColor)
				if (gfx != null)
				{
					levelCompleteColor.a = gfx.color.a;
					gfx.color = levelCompleteColor;
				}

			if (t.skybox)
			{
				Debug.LogFormat("currentThemeIdx {2} skybox {0} theme name {1}", t.skybox.name, t.name, currentThemeIdx);
				RenderSettings.skybox = t.skybox;
				RenderSettings.skybox.SetColor("_TopColor", t.Color1);
				RenderSettings.skybox.SetColor("_BottomColor", t.Color3);
			}

			RenderSettings.fogColor = t.fogColor;
			if (t.spriteGradientMaterial != null)
			{
				t.spriteGradientMaterial.SetColor("_TopColor", t.Color2);
				t.spriteGradientMaterial.SetColor("_BottomColor", t.Color3);
			}

			if (t.platformMaterial != null)
			{
				t.platformMaterial.SetColor("_Color1", t.PlatformColor1);
				t.platformMaterial.SetColor("_Color2", t.PlatformColor2);
			}

			if (FindObjectOfType<MenuChallengeBar>() != null)
				FindObjectOfType<MenuChallengeBar>().UpdateColors();

			DynamicGI.UpdateEnvironment();
		}

		public void setCharacter(CharacterItem t)
		{
			if (t == null)
			{
				t = CharacterMenu.instance.GetSelectedCharacter();
			}

			if (t == null)
				return;
			if (Player.Instance)
			{
				Destroy(Player.Instance.gameObject);
			}

			// Any previous Player is destroyed above. The new model is then spawned kinematic at a
			// fixed start pose, turned 180 degrees about Y.
			var go = Instantiate(t.Model);
			Player.Instance = go.GetComponent<Player>();
			(Player.Instance).GetComponent<Rigidbody>().isKinematic = true;
			Player.Instance.transform.localPosition = new Vector3(0, 0, -8.7f);
			Player.Instance.transform.localEulerAngles = Vector3.up * 180;
			currentChar = t;
		}

		public Material getPlatformMaterial()
		{
			return currentTheme.platformMaterial;
		}

		public int getTheme()
		{
			return currentThemeIdx;
		}

		public Theme getActiveTheme()
		{
			return currentTheme;
		}

		/// <summary>
		/// With one block it returns element 0. Otherwise it redraws while the pick equals
		/// lastBlock, up to max*2+1 draws, after which a repeat is accepted. Example: max 3 allows
		/// seven draws.
		/// </summary>
		public GameObject getRandomThemeBlock()
		{
			GameObject go = null;
			var max = currentTheme.stackObjects.Length;
			if (max <= 1){
				return currentTheme.stackObjects[0];
			} else {
                var limit = max * 2;
                do{
				    --limit;
				    go = currentTheme.stackObjects[UnityEngine.Random.Range(0, max)];
                } while (limit >= 0 && (lastBlock == go));
				lastBlock = go;
			}

			return go;
		}

		/// <summary>
		/// A zero or positive dir draws a random right block and a negative dir a left one;
		/// HasDirectionBlocks tells whether both lists have entries.
		/// </summary>
		public GameObject getDirectionBlock(int dir)
		{
			if (dir >= 0)
				return currentTheme.rightStackObjects[
					UnityEngine.Random.Range(0, currentTheme.rightStackObjects.Length)];
			return currentTheme.leftStackObjects[
				UnityEngine.Random.Range(0, currentTheme.leftStackObjects.Length)];
		}

		public bool HasDirectionBlocks()
		{
			return currentTheme.leftStackObjects != null && currentTheme.leftStackObjects.Length != 0 &&
			       currentTheme.rightStackObjects != null && currentTheme.rightStackObjects.Length != 0;
		}

		/// <summary>
		/// Replaces each {X} with the 1-based theme index, e.g. index 0 turns "Level {X}" into
		/// "Level 1".
		/// </summary>
		public static string ThemeString(string str)
		{
			return str.Replace("{X}", (instance.currentThemeIdx + 1).ToString());
		}

		/// <summary>
		/// Shuffles the unlocked themes with random sort keys and takes the first, giving null when
		/// none is unlocked.
		/// </summary>
		private Theme GetRandomAvailableTheme()
		{
			return themes.Where(t => ThemeManager.Instance.UnlockedTheme(t.ID)).OrderBy(n => Random.value)
				.FirstOrDefault();
		}
	}
}
