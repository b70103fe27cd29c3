/*
 * Selects this object's planet on mouse click unless a tutorial box is open.
 */
using UnityEngine;

public class ClickObject : MonoBehaviour
{
    public string planetName;

    private void OnMouseDown()
    {
        if (Singletons.tut.TutorialBoxOpen())
        {
            return;
        }
        Singletons.space.SelectPlanet(planetName);
    }
}
