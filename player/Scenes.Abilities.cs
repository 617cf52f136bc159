using System;
using StandIn;
using UnityEngine;

/// <summary>
/// The level's abilities: one object per ability with its control mode (Wreck, Teleport, Chain, Slice,
/// Modify), the HUD whose animator the AnimationDispatcher drives, with the AbilitySelectDialog (a button for each
/// in a row along the bottom, out of play while a block is held) and its cancel control, and a rock on the Default layer for the slice to cut.
/// </summary>
public static partial class Scenes
{
    /// <summary>The abilities in the order the scene holds them; the dialog's buttons follow it.</summary>
    public static readonly string[] AbilityNames = { "Wreck", "Teleport", "Chain", "Slice", "Modify" };

    /// <summary>Where the ability buttons sit: a row along the bottom, WreckButton at the left.</summary>
    public static Vector2 AbilityButtonPosition(int index)
    {
        return new Vector2(-6f + 3f * index, -7.5f);
    }

    /// <summary>Where the sliceable rock starts; it falls onto the planet.</summary>
    public static readonly Vector2 RockStart = new Vector2(-5f, 4f);

    static void AddAbilities(Transform root)
    {
        int blocksMask = 1 << LayerMask.NameToLayer("Blocks");
        GameObject effect = Driver.Prefab(Make("AbilityEffect", null, typeof(DestroyTimer)));
        effect.GetComponent<DestroyTimer>().timer = 1f;

        GameObject abilities = Make("Abilities", root);
        ControlMode[] modes =
        {
            AbilityMode<WreckMode>(abilities.transform, "Wreck"),
            AbilityMode<TeleportMode>(abilities.transform, "Teleport"),
            AbilityMode<ChainMode>(abilities.transform, "Chain"),
            AbilityMode<SliceMode>(abilities.transform, "Slice"),
            AbilityMode<ModifyMode>(abilities.transform, "Modify"),
        };
        foreach (ControlMode mode in modes)
        {
            if (mode is SelectBlockMode)
            {
                Set(mode, "m_selectLayer", (LayerMask)blocksMask);
            }
        }
        GameObject explosion = Driver.Prefab(Make("Explosion", null, typeof(DestroyTimer)));
        explosion.GetComponent<DestroyTimer>().timer = 1f;
        Set(modes[0], "m_explosion", explosion);
        Set(modes[0], "m_radius", 2f);

        GameObject link = Driver.Prefab(MakeSprite("ChainLink", null, new Vector2(1f, 0.25f)));
        // A link weighs little beside the objects it holds.
        link.AddComponent<Rigidbody2D>().mass = 0.1f;
        HingeJoint2D hinge = link.AddComponent<HingeJoint2D>();
        hinge.anchor = new Vector2(-0.5f, 0f);
        hinge.connectedAnchor = new Vector2(0.5f, 0f);
        Set(modes[2], "m_chainLink", link);
        Set(modes[2], "m_effectPrefab", effect);

        Make("Trail", modes[3].transform, typeof(TrailRenderer));

        Set(modes[4], "m_effectPrefab", effect);
        Set(modes[4], "m_targetType", "Metal");

        // The ability row is part of the HUD, so the HUD's animator takes it out of play while a block is held.
        GameObject hud = Make("HUD", root);
        GameObject dialog = Make("AbilitySelectDialog", hud.transform);
        GameObject[] buttons = new GameObject[AbilityNames.Length];
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i] = MakeSprite(AbilityNames[i] + "Button", dialog.transform, new Vector2(1.5f, 1.5f), 100);
            buttons[i].transform.position = AbilityButtonPosition(i);
            buttons[i].layer = LayerMask.NameToLayer("UI");
            BoxCollider2D area = buttons[i].AddComponent<BoxCollider2D>();
            area.size = new Vector2(1.5f, 1.5f);
            area.isTrigger = true;
            // Picking an ability hides the row; it shows again as the control mode changes back.
            buttons[i].AddComponent<ButtonEnableControlMode>().onPressed.AddListener(() => dialog.SetActive(false));
        }
        Set(dialog.AddComponent<AbilitySelectDialog>(), "m_abilityButtons", buttons);
        ChangeActiveOnControlModeChange rowShower = abilities.AddComponent<ChangeActiveOnControlModeChange>();
        Set(rowShower, "m_toActivate", new[] { dialog });
        Set(rowShower, "m_toDeactivate", new GameObject[0]);

        RuntimeAnimatorController controller = new RuntimeAnimatorController { name = "HUD" };
        controller.AddState("Placing", 1f, true);
        controller.AddState("UsingAbility", 1f, true);
        foreach (string trigger in Enum.GetNames(typeof(AnimationDispatcher.TriggerEvents)))
        {
            if (trigger != "Count") controller.AddParameter(trigger, AnimatorControllerParameterType.Trigger);
        }
        controller.AddTransition("Placing", "AbilityActivated", "UsingAbility");
        controller.AddTransition("UsingAbility", "AbilityUsed", "Placing");
        controller.AddTransition("UsingAbility", "AbilityCancelled", "Placing");
        // A block dropped or taken back to the conveyor is deselected.
        controller.AddState("BlockHeld", 1f, true);
        controller.AddTransition("Placing", "BlockSelected", "BlockHeld");
        controller.AddTransition("BlockHeld", "BlockDeselected", "Placing");
        controller.AddActive("Placing", "AbilitySelectDialog", true);
        controller.AddActive("BlockHeld", "AbilitySelectDialog", false);
        controller.AddState("Leave", 1f);
        controller.defaultState = "Placing";
        hud.AddComponent<Animator>().runtimeAnimatorController = controller;
        hud.AddComponent<AnimationDispatcher>();
        // It slides down while a block is held and leaves when the level's countdown ends.
        GameHudController hudController = hud.AddComponent<GameHudController>();
        // While an ability is in use, its cancel control sits where the ability row was.
        GameObject cancel = MakeSprite("CancelAbility", hud.transform, new Vector2(1.5f, 1.5f), 100);
        cancel.transform.position = AbilityButtonPosition(2);
        cancel.layer = LayerMask.NameToLayer("UI");
        BoxCollider2D cancelArea = cancel.AddComponent<BoxCollider2D>();
        cancelArea.size = new Vector2(1.5f, 1.5f);
        cancelArea.isTrigger = true;
        cancel.AddComponent<StandardButton>().onPressed.AddListener(hudController.CancelAbility);
        cancel.SetActive(false);
        controller.AddActive("Placing", "CancelAbility", false);
        controller.AddActive("UsingAbility", "CancelAbility", true);

        GameObject rock = MakeSprite("Rock", root, new Vector2(1.5f, 1.5f));
        rock.transform.position = RockStart;
        rock.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 1.5f);
        rock.AddComponent<Rigidbody2D>();
        // Slice cuts only the Default layer; the rock's solid part is ground to the placement test, so no block is dropped into it.
        GameObject solid = Make("Solid", rock.transform);
        solid.layer = LayerMask.NameToLayer("Ground");
        solid.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 1.5f);
    }

    /// <summary>An ability's object: the Ability and its control mode, which starts disabled.</summary>
    static T AbilityMode<T>(Transform parent, string name) where T : ControlMode
    {
        GameObject go = Make(name, parent);
        T mode = go.AddComponent<T>();
        mode.enabled = false;
        Ability ability = go.AddComponent<Ability>();
        ability.buttonSprite = Sprite.Blank(name + "Button", 1.5f, 1.5f);
        ability.controlMode = mode;
        return mode;
    }
}
