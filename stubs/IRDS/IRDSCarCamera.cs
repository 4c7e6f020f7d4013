// Stand-in for iRDS's IRDSCarCamera (plain: remembers the chosen view).
using UnityEngine;

public class IRDSCarCamera : MonoBehaviour
{
    public string currentView;

    public void changeView(string view)
    {
        currentView = view;
    }
}
