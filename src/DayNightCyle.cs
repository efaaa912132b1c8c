/*
 * Advances an hour counter from 12 every 20 seconds, wrapping past 24 to 1, and each frame sets
 * the attached Light's intensity from it; hours outside 4–9 and 16–21 leave the last intensity
 * unchanged.
 */
using UnityEngine;
using System.Collections;

public class DayNightCyle : MonoBehaviour {
	private float time = 12f;

	void Start () {
		StartCoroutine(timeProgress());
	}

	void Update ()
	{

		updateLight();
	}
	
	IEnumerator timeProgress ()
	{
		while (true){
			yield return new WaitForSeconds(20f);
			time++;
			if (time > 24)
			{

				time = 1;
			}
		}
	}
	
	void updateLight()
	{

		if (time == 21)
		{

			gameObject.GetComponent<Light>().intensity = 0f;
		}
		if(Between(time,  4f,  8f))
		{

			// Hour 4 gives 1/6 and hour 8 gives 5/6, leading into full intensity at hour 9.
			gameObject.GetComponent<Light>().intensity = (time-3f)/6f;
		}
		if (time == 9)
		{
			
			gameObject.GetComponent<Light>().intensity = 1f;
		}
		if(Between(time, 16f, 20f))
		{

			gameObject.GetComponent<Light>().intensity = 1f-(time-15f)/6f;
		}
		
	}
	
	bool Between(int num, int lower, int upper)
	{
		
		return (lower <= num && num <= upper);
	}
	
	bool Between(float num, float lower, float upper)
	{
		
		return (lower <= num && num <= upper);
	}
}
