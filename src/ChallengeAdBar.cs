using System.Collections;
using Dalmevan.Sauce.Internal.Analytics;
using Dalmevan.Sauce.Internal.CrossPromo.Canvas;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ChallengeAdBar : MonoBehaviour {

	public static ChallengeAdBar Instance;

	[SerializeField] private LayoutElement layoutElement;
	float tallAspectHeight = 180f;
	float shortAspectHeight = 60f;

	float shortAspectCameraRotation = 10f;

	//Crosspromo fields for animation
	float crossPromoHeight;
	float movementDuration = 0.5f;
	RectTransform crossPromoRect;
	string cohort = null;
	bool isTallAspectRatio;

	//References to camera rotation values in the MainMenu scene.
	public DOTweenAnimation toMenuRotation;
	bool initialized = false;
	public AnimationCurve animationCurve;

	bool isActivated = false;

	void Awake()
	{
		Instance = this;

		crossPromoRect = AFormatManager.Instance.GetComponent<RectTransform> ();
		crossPromoHeight = crossPromoRect.localPosition.y;

		float aspectRatio = Camera.main.aspect;
		if (aspectRatio <= 0.57f)
		{
			isTallAspectRatio = true;		
		}
		else
		{
			isTallAspectRatio = false;			
		}
	}

	void Start()
	{
		cohort = DalmevanSauce.GetPlayerCohort ();
	}

	public void Activate()
	{
		if( cohort != null && cohort.Equals( "Currency" ) && isActivated )
		{
			gameObject.SetActive( true );
			StartCoroutine( SetHeightOverTime( 0.25f , tallAspectHeight,false ) );
		}
	}

	public void Disable(  )
	{
		if( cohort != null && cohort.Equals( "Currency" ) && isActivated )
		{
			StartCoroutine( SetHeightOverTime( 0.25f , 0 , true ) );
		}
	}

	void Update () 
	{
#if UNITY_EDITOR
		if( Input.GetKeyDown( KeyCode.C ) )
		{
			SetHeight(50);
		}
#endif
	}

	public void SetHeight(float height)
	{
		if( cohort != null && cohort.Equals( "Currency" ) )
		{
			isActivated = true;
			Activate ();

			if (isTallAspectRatio) {

				//Using tall 180 height for all cameras
				StartCoroutine (SetHeightOverTime (0.25f, tallAspectHeight, false));
				StartCoroutine (SetHeightOverTimeCrosspromo (0.25f, new Vector3 (crossPromoRect.localPosition.x, crossPromoHeight + tallAspectHeight, crossPromoRect.localPosition.z)));
			
			} else {

				StartCoroutine (SetHeightOverTime (0.25f, tallAspectHeight, false));
				StartCoroutine (SetHeightOverTimeCrosspromo (0.25f, new Vector3 (crossPromoRect.localPosition.x, crossPromoHeight + shortAspectHeight, crossPromoRect.localPosition.z)));

				if( !initialized )
				{
					initialized = true;

					var targetV3 = toMenuRotation.endValueV3;
					Transform target = toMenuRotation.target as Transform;

					if (targetV3 == target.localEulerAngles) {
						StartCoroutine (SetRotationOverTime (0.25f, new Vector3(shortAspectCameraRotation, target.localEulerAngles.y, target.localEulerAngles.z), target));
					}

					targetV3 = new Vector3 (shortAspectCameraRotation, targetV3.y, targetV3.z);
					toMenuRotation.endValueV3 = targetV3;
				}
			}
		}
	}

	IEnumerator SetHeightOverTime( float duration , float adbarHeigth, bool disableOnCompletion )
	{
		float timer = 0;
		float startHeight = layoutElement.minHeight;

		while( timer < duration )
		{
			timer += Time.deltaTime;

			float mult = timer / duration;
			layoutElement.minHeight = startHeight + ( adbarHeigth - startHeight ) * animationCurve.Evaluate (mult);

			yield return null;
		}

		layoutElement.minHeight = adbarHeigth;

		if (disableOnCompletion) {
			gameObject.SetActive (false);
		}
		Debug.LogError ("SetHeightOverTime completed, disabled object:"+ disableOnCompletion);
	}

	IEnumerator SetHeightOverTimeCrosspromo( float duration , Vector3 crossPromoTarget )
	{
		float timer = 0;
		Vector3 startPosition = crossPromoRect.localPosition;

		while( timer < duration )
		{
			timer += Time.deltaTime;

			float mult = timer/duration;
			crossPromoRect.localPosition = Vector3.Lerp( startPosition , crossPromoTarget , animationCurve.Evaluate (mult) );

			yield return null;
		}
		crossPromoRect.localPosition = crossPromoTarget;
	}

	IEnumerator SetRotationOverTime( float duration , Vector3 targetRotation , Transform target )
	{
		float timer = 0;
		Vector3 startPosition = target.localEulerAngles;

		while( timer < duration )
		{
			timer += Time.deltaTime;

			float mult = timer/duration;
			target.localEulerAngles = Vector3.Lerp( startPosition , targetRotation , animationCurve.Evaluate (mult) );

			yield return null;
		}

		target.localEulerAngles = targetRotation;
	}
}
