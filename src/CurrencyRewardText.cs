/*
 * Shows a "+amount" reward by activating content, then restarting child DOTween animations and
 * playing child particle systems.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CurrencyRewardText : MonoBehaviour {

	public static CurrencyRewardText Instance;

	public Text currencyReward;
	public GameObject content;

	void Awake()
	{
		Instance = this;
    }

    public void SetCurrency(int amount)
    {
		content.SetActive (true);
        currencyReward.text = "+" + amount;
		// content is activated first so its children are active when GetComponentsInChildren looks
		// for them.
		foreach (DOTweenAnimation a in GetComponentsInChildren<DOTweenAnimation>()) {
			a.DORestart ();
		}
		foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) {
			p.Play ();
		}
    }

	// Update is called once per frame
	void Update () {
		
	}
}
