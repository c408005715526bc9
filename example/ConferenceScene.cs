// Scene builder for MainMenu_konferencja, the conference menu: its canvas with the controller, three image
// panels, the next and previous arrows, and the button panel (test level at each difficulty, exit).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Build;

public static class ConferenceScene
{
    public static void Create()
    {
        Node<EventSystem>("EventSystem");
        var canvas = Ui("Canvas", null);
        canvas.AddComponent<Canvas>();
        canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
        var menu = canvas.AddComponent<MainMenuController_konferencja>();
        var c = canvas.transform;
        menu.hideTime = 3;
        menu.imagePanels = new List<RectTransform>();
        for (int i = 1; i <= 3; i++) menu.imagePanels.Add(UiNode<Image>("Image" + i, c).rectTransform);
        menu.nextBtn = Button("Next", c, menu, "NextImage");
        menu.prevBtn = Button("Prev", c, menu, "PrevImage");
        menu.buttonPanelCG = Panel("Buttons", c);
        var b = menu.buttonPanelCG.transform;
        foreach (var d in new[] { Enums.Difficulty.easy, Enums.Difficulty.normal, Enums.Difficulty.hard })
            Button(d.ToString(), b, menu, "StartTestLevel", (int)d);
        Button("Exit", b, menu, "ExitGame");
    }
}
