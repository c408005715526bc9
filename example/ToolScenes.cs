// Scene builders for the makers' tools, one small scene each: PrefabEditor (the editor, its camera and a
// prefab to insert, with the simulation over a level's parts), PNGMaker, ParticleTester, DistortionEffect
// and WheelExample.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using static Build;

public static class ToolScenes
{
    public static void Register()
    {
        Engine.RegisterScene("PrefabEditor", PrefabEditorScene);
        Engine.RegisterScene("PNGMaker", () => { Node<Camera>("MainCamera").tag = "MainCamera"; Node<PNGMaker>("PNGMaker"); });
        Engine.RegisterScene("ParticleTester", ParticleTesterScene);
        Engine.RegisterScene("DistortionEffect", DistortionScene);
        Engine.RegisterScene("WheelExample", WheelScene);
    }

    /// <summary>Roots of a level's parts kept outside the simulation: the managers that persist from the menu, the scene's
    /// services, and the statistics that the score board reads after the simulation is switched off.</summary>
    static readonly Type[] Outside = { typeof(GameManager), typeof(BuildManager), typeof(MeasurmentManager), typeof(MessengerHelper), typeof(PowerupShopUnlocker), typeof(LocalizationManager), typeof(EventSystem), typeof(LevelStatisticsManager) };

    /// <summary>The editor camera shows the world at 100 pixels a unit with (0, 0) at the screen's lower left; the simulation's
    /// first child holds a level (player, camera, managers) with no layout and no shop, which the edited prefab runs past.</summary>
    static void PrefabEditorScene()
    {
        LevelScene.Parts(0, 0, Enums.LevelType.Normal);
        var level = SceneManager.GetActiveScene().GetRootGameObjects().Where(r => !Outside.Any(t => r.GetComponent(t) != null)).ToList();
        foreach (var shop in level.SelectMany(r => r.GetComponentsInChildren<ShopManager>(true))) shop.ShopIsAvailable = false;
        var cam = Node<Camera>("EditorCamera");
        cam.tag = "MainCamera";
        cam.orthographicSize = 5.4f;
        cam.transform.position = new Vector3(9.6f, 5.4f, -10f);
        var editor = Node<PrefabEditor>("PrefabEditor");
        Go("Prefabs", editor.transform);
        var block = Engine.Prefab("Block");
        block.AddComponent<SpriteRenderer>().sprite = Sprite();
        editor.PrefabToInsert = block;
        // The editor sends OnValidate when it loads the scene: the prefab to insert starts following the mouse.
        typeof(PrefabEditor).GetMethod("OnValidate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(editor, null);
        var sim = Node<PrefabEditorSimulation>("Simulation");
        sim._editorCamera = cam;
        var container = Go("SimulationContainer", sim.transform);
        foreach (var r in level) r.transform.SetParent(container.transform, true);
    }

    static void ParticleTesterScene()
    {
        var particle = Engine.Prefab("Particle").AddComponent<ParticlePoolObject>();
        particle.ps = new List<ParticleSystem> { particle.gameObject.AddComponent<ParticleSystem>() };
        Node<ParticleTester>("ParticleTester").particlePrefab = particle;
    }

    static void DistortionScene()
    {
        var effect = Node<DistortionEffect>("DistortionEffect");
        effect.diffSprite = Node<SpriteRenderer>("Distortion", effect.transform);
        effect.diffSprite.sprite = Sprite();
        effect.spriteTr = effect.diffSprite.transform;
    }

    static void WheelScene()
    {
        var wheel = Go("Wheel");
        wheel.AddComponent<Rigidbody>();
        var controller = wheel.AddComponent<ExampleWheelController>();
        controller.acceleration = 250f;
        controller.motionVectorRenderer = wheel.AddComponent<MeshRenderer>();
    }
}
