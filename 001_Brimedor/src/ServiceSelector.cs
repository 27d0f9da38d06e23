/*
 * Lists registered services as debug toggles in a 200-pixel column starting 400 pixels from the
 * right edge, beside the pool selector's column.
 */
using System.Collections.Generic;
using UnityEngine;

public class ServiceSelector : Singleton<ServiceSelector>
{
    private Vector2 scroll;
    private readonly List<IService> services = new List<IService>();

    public void OnGUI()
    {
        GUILayout.BeginArea(new Rect(Screen.width - 400, 0, 200, Screen.height));

        this.scroll = GUILayout.BeginScrollView(this.scroll, false, true);

        GUILayout.BeginVertical();

        for (int i = 0; i < this.services.Count; i++)
        {
            this.DrawService(this.services[i]);
        }

        GUILayout.EndVertical();

        GUILayout.EndScrollView();
        GUILayout.EndArea();
    }

    private void DrawService(IService service)
    {
        // Binds each toggle to IsReady, so a click writes the new value straight back to the
        // service.
        service.IsReady = GUILayout.Toggle(service.IsReady, service.Name, GUILayout.Height(50));
    }

    public void AddService(IService serviceSingleton)
    {
        this.services.Add(serviceSingleton);
    }
}
