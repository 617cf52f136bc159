using System.Linq;
using StandIn;
using UnityEngine;

/// <summary>
/// The level select's front end: on the planet map the planets spin and swell under the finger, and a
/// planet pressed there has its view spawned (PlanetViewSpawner: its neighbours show in the background)
/// and the robot's beam aimed at it; the postcard's caption fades with the postcard.
/// </summary>
public static partial class Scenes
{
    static void AddFrontEnd(Transform mapView, PlanetViewSpawner spawner)
    {
        // A view for each planet and for the next one, which the spawner puts above the last.
        spawner.HolderPlanetPrefabs = new GameObject[PlanetNames.Length + 1];
        for (int i = 0; i < spawner.HolderPlanetPrefabs.Length; i++)
        {
            GameObject view = Make("Planet " + (i + 1) + " View");
            view.transform.position = new Vector3(0, i * PlanetSpacing, 0);
            GameObject planet = MakeSprite("Planet", view.transform, new Vector2(10, 10));
            planet.AddComponent<PlanetBase>().index = i;
            planet.AddComponent<PlanetSpriteTinter>();
            MakeSprite("Lit", planet.transform, new Vector2(10, 10), 1);
            spawner.HolderPlanetPrefabs[i] = Driver.Prefab(view);
        }

        GameObject robot = MakeSprite("Robot", mapView, new Vector2(2, 2), 20);
        robot.transform.position = new Vector3(MapPosition.x - 8f, MapPosition.y, 0);
        // No beam until a planet is pressed: its end waits on the robot.
        CopyPos beamTarget = Make("BeamTarget", mapView).AddComponent<CopyPos>();
        beamTarget.transform.position = robot.transform.position;
        FrontEndBeam beam = Make("Beam", mapView, typeof(LineRenderer)).AddComponent<FrontEndBeam>();
        beam.robot = robot.transform;
        beam.target = beamTarget.transform;
        beam.gameObject.AddComponent<AddSortingLayer>().SortingOrder = 30;

        foreach (PlanetMapSelect icon in mapView.GetComponentsInChildren<PlanetMapSelect>(true))
        {
            icon.gameObject.AddComponent<RotateObject>();
            icon.gameObject.AddComponent<FrontEndMouseOver>().art = icon.gameObject;
            int index = icon.planet.index;
            StandardButton button = icon.GetComponent<StandardButton>();
            button.onPressed.AddListener(() => spawner.SpawnPlanet(index));
            button.onPressed.AddListener(() => beamTarget.SetPosToCopy(icon.gameObject));
            button.onPressed.AddListener(() => beamTarget.SetLookAtObject(robot));
        }

        GameObject postcard = Driver.SceneObjects().First(g => g.name == "Postcard");
        TextMesh caption = Make("Caption", postcard.transform, typeof(TextMesh)).GetComponent<TextMesh>();
        caption.text = "Greetings!";
        caption.color = Color.black;
        caption.gameObject.AddComponent<AlphaColorCopy>().ObjectToMimicAlpha = postcard.GetComponent<SpriteRenderer>();
    }
}
