/*
 * A component with no members; MenuScene finds the settings object through it.
 */
using UnityEngine;

public class SettingsMenu : MonoBehaviour
{
}
