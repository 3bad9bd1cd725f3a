/*
 * Info modal whose close and back actions just dismiss it.
 */
using UnityEngine;

public class AdTheatreInfoModal : GenericModal
{
    public void Initialize()
    {
        SetCloseAndBackButtonAction(Dismiss);
    }
}
