/*
 * Empty PopUpPanel subclass serving as the base type for the Tuto panels.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutoPanel : PopUpPanel
{
}
