/*
 * One HUD gadget slot that holds at most one gadget and shows the empty, health kit or shield icon
 * to match it.
 */
using UnityEngine;
using Game.Gadgets;

public class GadgetItem : MonoBehaviour {

	[SerializeField]
	GameObject empty;

	[SerializeField]
	GameObject healthKit;

	[SerializeField]
	GameObject shield;

	Gadget gadget;


	// Use this for initialization
	void Start () {
	
	}

	/// <summary>
	/// Replaces any held gadget without checking; a gadget that is neither HealthKit nor Shield is
	/// stored but leaves the icons as they were.
	/// </summary>
	public void AddGadget(Gadget newGadget) {
		this.gadget = newGadget;

		if(this.gadget is HealthKit) {
			empty.SetActive(false);
			healthKit.SetActive(true);
			shield.SetActive(false);
		} else if(this.gadget is Shield) {
			empty.SetActive(false);
			healthKit.SetActive(false);
			shield.SetActive(true);
		} 
		
	}

    public void GadgetClicked() {

        if (this.gadget == null)
            return;

        this.gadget.Apply();
        this.gadget = null;
		
        empty.SetActive(true);
		healthKit.SetActive(false);
		shield.SetActive(false);
	}

    public bool isEmpty() { return gadget == null; }
    /// <summary>
    /// Clears the slot and shows the empty icon without calling Apply, unlike GadgetClicked.
    /// </summary>
    public void WasUsed()
    {
        gadget = null;

        empty.SetActive(true);
        healthKit.SetActive(false);
        shield.SetActive(false);
    }
}
