/*
 * Empty MonoBehaviour: it declares no fields, methods or Unity messages.
 */
using BeastBreaker.Battle;
using BeastBreaker.Data;
using Promises;
using TMPro;
using UnityAsync;
using UnityEngine;
using UnityEngine.UI;

namespace BeastBreaker.UI
{
	public class TurnUI : MonoBehaviour
	{
		
	}
}
