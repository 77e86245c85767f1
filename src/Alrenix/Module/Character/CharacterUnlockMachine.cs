/*
 * Drives a character-unlock screen that has two separate reveal paths, both ending in the same
 * close sequence. SpinPin builds a pie wheel on first use. Its coroutine then turns a pin into the
 * target category's slice, and OnSpinEnd shows the unlocked character. DoPresentAnimation instead
 * runs CategoryRoutine, which scrolls a looping category strip and then raises FinishedSpinning,
 * alongside PresentAnimationRoutine, which waits for that flag before spawning the character
 * model. Both paths end through isWaitingForClose and CloseMenu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alrenix.Framework.Menu;
using Alrenix.Framework.Utility;
using DG.Tweening;

namespace Alrenix.Module.Character
{
	public class CharacterUnlockMachine : Singleton<CharacterUnlockMachine>
	{
		public Transform childTransform;
		public GameObject CirclePrefab;
		public Transform CircleFillTransform;
		public Transform CirclePinTransform;
		public GameObject CharacterImage;
		public Text categoryText;
		public Text characterText;
		public Transform PresentTransform;
		public Transform PlayerHolder;
		private Sprite PlayerLockedImage;
		private Color PlayerLockedColor;
		public Image PlayerImage;
		public Text PlayerImageText;
		public Transform CategoryTransform;
		public Transform CategoryTransformDuplicate;
		public GameObject[] PresentParticles;

		public float DelayAfterEnd = 5f;
		public int SpinRotateCount = 12;
		public float SpinTime = 4f;

		/// <summary>
		/// Set one second after a reveal ends. Whichever comes first, a click in Update or the
		/// DelayAfterEnd timeout, clears it and closes, so the other does not close a second time.
		/// </summary>
		bool isWaitingForClose = false;

		public bool LoggingEnabled;

		[HideInInspector] public bool IsActive = false;

		/// <summary>
		/// Per-category pin angle ranges in degrees, from minRot inclusive to maxRot exclusive.
		/// AssembleWheel builds them on the first SpinPin call; they are null until then.
		/// </summary>
		private float[] minRot, maxRot;

		private List<GameObject> UnlockedParticles;
		private GameObject UnlockedMesh;

		public DOTweenAnimation[] MoveInOutAnimations;
		public DOTweenAnimation CharacterTextAnimation;

		#region MonoBehaviour
		protected override void AwakeSingleton()
		{
			UnlockedParticles = new List<GameObject>();
		}
		void Start()
		{
		}

        private void Update()
        {
			if (Input.GetMouseButtonDown(0) && isWaitingForClose)
			{
				isWaitingForClose = false;
				CloseMenu();
			}

        }
		#endregion

		#region Alrenix.Framework.Menu.MenuScreenBase
		public bool IsAvailable()
		{
			return gameObject.activeInHierarchy.Equals(true);
		}
		public void OpenMenu()
		{
			transform.GetChild(0).gameObject.SetActive(true);
			foreach (DOTweenAnimation anim in MoveInOutAnimations)
			{
				anim.DORestart();
			}
		}
		/// <summary>
		/// Plays every move tween backwards and delays DoClose by the longest tween duration, so
		/// the panel is hidden only after all tweens have run out.
		/// </summary>
		void CloseMenu()
		{
			float maxTime = 0f;
			foreach (DOTweenAnimation anim in MoveInOutAnimations)
			{
				anim.DOPlayBackwards();
				maxTime = Mathf.Max(maxTime, anim.duration);
			}
			CharacterTextAnimation.DOPlayBackwards();

			Invoke(nameof(DoClose), maxTime);
		}

		/// <summary>
		/// Removes the spawned model, resets the category strip to anchored position zero, hides
		/// the panel and clears IsActive.
		/// </summary>
		void DoClose()
        {
			if (UnlockedMesh != null)
            {
				Destroy(UnlockedMesh);
            }
			foreach(GameObject go in UnlockedParticles)
            {
				Destroy(go);
            }
			if (CategoryTransform)
			{
				CategoryTransform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			}
			transform.GetChild(0).gameObject.SetActive(false);
			if (CharacterImage)
			{
				CharacterImage.SetActive(false);
			}
			IsActive = false;
		}

		public void DoUnlockAnimation(int category)
		{ 
			DoPresentAnimation();
		}
		#endregion

		public void SpinPin(int catToSpinFor)
        {
			Debug.Log("Spin to win!");
			IsActive = true;
			if (minRot == null) AssembleWheel();
			// Adds ten full turns to a random target inside the slice and subtracts the current
			// angle, so the pin ends on the target. With z at 30 and a target of 120, rot is 3690,
			// and 30 + 3690 = 3720, which is 120 modulo 360.
			float rot = 3600 + UnityEngine.Random.Range(minRot[catToSpinFor],maxRot[catToSpinFor]) - CirclePinTransform.localEulerAngles.z;
			LogString("Spinning: "+rot+"/"+rot%360);
			Spin(rot);
        }
		void Spin(float degrees)
		{
			foreach(Image i in GetComponentsInChildren<Image>())
			{
				i.enabled = true;
			}
			// Stops an earlier spin so two coroutines never turn the pin at once.
			if (spinRoutine != null)
				StopCoroutine(spinRoutine);
			spinRoutine = StartCoroutine(SpinCoroutine(degrees));
		}
		Coroutine spinRoutine = null;
		IEnumerator SpinCoroutine(float degrees)
		{
			// Splits the turn into 60 × 100 = 6000 equal steps and applies floor(sqrt(remaining +
			// 1)) of them per frame: about 77 at first, falling to 1, so the pin slows down. That
			// count never exceeds the steps left, so the loop stops at exactly 6000 and the total
			// turn equals degrees.
			float time = 100f; //total time
			int iterationCount = (int)(60 * time);
			float iterationStep = degrees / iterationCount;
			for (int i = 0; i < iterationCount;)
			{
				//This is to prevent chopping of high "rpm" at the beginning
				int stepsAtOnce = (int)Mathf.Sqrt(iterationCount + 1 - i);
				CirclePinTransform.Rotate(0, 0, iterationStep * stepsAtOnce);
				UpdateCategoryText();
				yield return new WaitForEndOfFrame();
				i += stepsAtOnce;
			}
			spinRoutine = null;
			OnSpinEnd();
			// Clicks can close the screen only after this one-second wait; the rest of
			// DelayAfterEnd then passes before the screen closes by itself.
			yield return new WaitForSeconds(1f);
			isWaitingForClose = true;
			yield return new WaitForSeconds(DelayAfterEnd-1);
			if (isWaitingForClose)
            {
				isWaitingForClose = false;
				CloseMenu();
			}
		}
		/// <summary>
		/// Picks the category whose slice range contains the pin's current z angle, so the label
		/// follows the pin while it turns.
		/// </summary>
		void UpdateCategoryText()
		{
			//Unity rotates clockwise!
			float catAngle = CirclePinTransform.transform.localEulerAngles.z;
			if (catAngle < 0)
				catAngle += 360;
			int i = -1;
			for(int n = 0; n < minRot.Length; n++)
            {
				if (minRot[n] <= catAngle && catAngle < maxRot[n])
                {
					i = n;
					break;
                }
            }
			categoryText.text = CharacterManager.Instance.CharacterSettings.Categories[i].Name;
			categoryText.color = CharacterManager.Instance.CharacterSettings.Categories[i].Color;
		}

		private void OnSpinEnd()
        {
			categoryText.text = CharacterManager.Instance.UnlockedCharacter.Category;
			categoryText.color = CharacterManager.Instance.CharacterSettings.Categories[CharacterManager.Instance.UnlockedCharacter.CategoryInt].Color;
			characterText.text = CharacterManager.Instance.UnlockedCharacter.Name;
			CharacterImage.GetComponent<Image>().sprite = CharacterManager.Instance.UnlockedCharacter.GetPreviewImage();
			CharacterImage.SetActive(true);
		}

		/// <summary>
		/// Clears FinishedSpinning before starting both coroutines, so the present routine cannot
		/// pass its wait on a flag left set by an earlier run.
		/// </summary>
		public void DoPresentAnimation()
		{
			FinishedSpinning = false;
			StartCoroutine(PresentAnimationRoutine());
			StartCoroutine(CategoryRoutine());
		}

		private bool FinishedSpinning = false;

		public IEnumerator CategoryRoutine()
        {
			int category = CharacterManager.Instance.UnlockedCharacter.CategoryInt;
			// The strip repeats every 1200 units at 200 per category, so it stops at y = 200 ×
			// category. With SpinRotateCount 12 and category 2, resultPos is 13900, (13900 − 100)
			// % 1200 is 600, and y is 1000 − 600 = 400.
			float resultPos = -100 + SpinRotateCount*1200 - 200 * category;
			float time = SpinTime;
			// Step count is 60 × physics rate × SpinTime. With a fixedDeltaTime of 0.02 and
			// SpinTime 4, that is 12000 steps, used up at floor(sqrt(remaining + 1)) per fixed
			// update.
			int iterationCount = (int)(60 * (1.0f / Time.fixedDeltaTime) * time);
			float iterationStep = resultPos / iterationCount;
			float totalStep = 0;
			FinishedSpinning = false;
			for (int i = 0; i < iterationCount;)
			{
				//This is to prevent chopping of high "rpm" at the beginning
				int stepsAtOnce = (int)Mathf.Sqrt(iterationCount + 1 - i);
				totalStep += iterationStep * stepsAtOnce;

				CategoryTransform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 1100-(totalStep-100)%1200-100);
				CategoryTransformDuplicate.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 1100 - (totalStep-100) % 1200 - 100 + 1200);
				yield return new WaitForFixedUpdate();
				i += stepsAtOnce;
			}
			FinishedSpinning = true;
		}

		public IEnumerator PresentAnimationRoutine()
		{
			IsActive = true;
			characterText.text = string.Empty;
			if(PresentTransform)
            {
				PresentTransform.gameObject.SetActive(true);
				PresentTransform.GetComponent<DOTweenAnimation>().DORestart();
            }
			// The first run records the locked sprite and color. Later runs restore them, because
			// each reveal overwrites PlayerImage with the unlocked preview.
			if (PlayerLockedImage == null)
            {
				PlayerLockedImage = PlayerImage.sprite;
				PlayerLockedColor = PlayerImage.color;
            }
            else
            {
				PlayerImage.sprite = PlayerLockedImage;
				PlayerImage.color = PlayerLockedColor;
				PlayerImageText.text = "?";
            }

			yield return new WaitUntil(() => FinishedSpinning == true);
			//spin animation that may take a while to complete.
			CharacterTextAnimation.DORestart();
			characterText.text = CharacterManager.Instance.UnlockedCharacter.Name;

			//Character unlock!
			if (PresentTransform)
			{
				PresentTransform.gameObject.SetActive(false);
			}
			if (PlayerHolder)
            {
				// Deactivating the source around Instantiate makes the clone start inactive. The
				// clone's Player component is then removed with DestroyImmediate before the clone
				// is switched on.
				CharacterManager.Instance.UnlockedCharacter.Model.SetActive(false);
				UnlockedMesh = Instantiate(CharacterManager.Instance.UnlockedCharacter.Model, PlayerHolder);
				CharacterManager.Instance.UnlockedCharacter.Model.SetActive(true);
				DestroyImmediate(UnlockedMesh.GetComponent<Alrenix.StackJump.Gameplay.Player>());
				UnlockedMesh.SetActive(true);
				UnlockedMesh.transform.localScale = Vector3.one;
				UnlockedMesh.transform.localPosition = Vector3.zero;
				UnlockedMesh.transform.Rotate(0, 180, 0);
				UnlockedMesh.GetComponent<Animator>().Play("Celebration");
				UnlockedMesh.GetComponent<Rigidbody>().isKinematic = true;
			}
			foreach (GameObject go in PresentParticles)
			{
				foreach (ParticleSystem ps in go.GetComponentsInChildren<ParticleSystem>())
				{
					ps.Play();
				}
			}
			PlayerImage.sprite = CharacterManager.Instance.UnlockedCharacter.GetPreviewImage();
			// The preview sprite is assigned but the color is made transparent, so only the 3D
			// model is visible.
			PlayerImage.color = Color.clear;
			PlayerImageText.text = string.Empty;
			yield return new WaitForSeconds(1f);
			isWaitingForClose = true;
			yield return new WaitForSeconds(DelayAfterEnd - 1);
			if (isWaitingForClose)
			{
				isWaitingForClose = false;
				CloseMenu();
			}
		}

		/// <summary>
		/// Each included category gets a slice sized by its unlock count, with a minimum of 1;
		/// excluded ones get an empty range. Each image fills up to its cumulative fraction and
		/// moves to the back. For example, sizes 2, 1 and 1 give fills of 0.5, 0.75 and 1 and
		/// ranges of 0–180, 180–270 and 270–360.
		/// </summary>
		private void AssembleWheel()
        {
			int categories = CharacterManager.Instance.CharacterSettings.Categories.Length;
			minRot = new float[categories];
			maxRot = new float[categories];
			float[] partSizes = new float[categories];
			float totalparts = 0f;
			for (int i = 0; i < categories; i++)
			{
				if (CharacterManager.Instance.CharacterSettings.Categories[i].IncludeInUnlockingMachine == false)
				{
					partSizes[i] = 0;
					continue;
				}
				partSizes[i] = CharacterManager.Instance.GetTotalUnlocksForCategory(i);
				if (partSizes[i] <= 0)
				{ //Characters have not been loaded yet...
					partSizes[i] = 1;
				}
				LogString("Category " + i + " has a size of " + partSizes[i]);
				totalparts += partSizes[i];
			}
			LogString("Total size: " + totalparts);
			float globPercentage = 0;
			for (int i = 0; i < categories; i++)
			{
				float percentage = partSizes[i] / totalparts;
				minRot[i] = 360 * globPercentage;
				GameObject go = Instantiate(CirclePrefab, CircleFillTransform);
				go.transform.localScale = Vector3.one;
				go.name = "SpinSlice" + i;
				go.transform.localPosition = Vector3.zero;
				go.GetComponent<Image>().fillAmount = percentage + globPercentage;
				go.GetComponent<Image>().color = CharacterManager.Instance.CharacterSettings.Categories[i].Color;
				go.transform.SetSiblingIndex(0);
				globPercentage += percentage;
				maxRot[i] = 360 * globPercentage;
				LogString("Rotation range: " + minRot[i] + " - " + maxRot[i]);
			}

			CharacterImage.SetActive(false);
        }

		private void LogString(string str)
        {
			if (LoggingEnabled)
			{
				Debug.Log(str);
			}
        }
	}
}
