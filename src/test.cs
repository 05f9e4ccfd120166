/*
 * Component whose Start, Update and Expolde methods hold no code.
 */
using UnityEngine;

public class test : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	public void Expolde()
	{
	}
}
