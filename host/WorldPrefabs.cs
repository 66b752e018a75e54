// The world's prefabs as the prefab files would hold them: the player, tiles, environment, the house, creatures, world items,
// weapons and armour, traps, builds and effects.
// What animation clips did is given to each Animator as states and events.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WorldGeneration;
using static Host.Scenes;

namespace Host
{
    /// <summary>
    /// Builds each prefab in code. Register maps a resource path to a factory for every prefab
    /// except the player, which is built through the public Player method. Each factory creates a
    /// GameObject tree, adds components and fills named members through Set. Animators get states
    /// with a length in seconds, events at given times, a next state, and transitions that name a
    /// source state, a target state and a trigger.
    /// </summary>
    public static class WorldPrefabs
    {
        /// <summary>
        /// Each id becomes both the path Prefabs/Tiles/&lt;id&gt; and the WorldTile ID; Tile adds a
        /// wall only to "Bound".
        /// </summary>
        static readonly string[] Tiles = { "Bound", "Forest", "Meadow", "Rocks", "StartCamp", "PlaneTail", "HouseTile", "WolfDen" };
        /// <summary>
        /// In each entry, the first string is the prefab and object name, and the second is the
        /// actor id given to the node's MiningLogic.
        /// </summary>
        static readonly string[][] Mining = { new[] { "Tree01", "Tree", "Wood" }, new[] { "Stone01", "Stone", "Stone" },
            new[] { "IronOre01", "IronOre", "Iron" }, new[] { "Bush01", "Bush", "Berries" } };
        /// <summary>Weapon models and the reach of their blades.</summary>
        static readonly string[][] Weapons = { new[] { "StoneAxe", "1.2" }, new[] { "Club", "1.2" }, new[] { "Spear", "2" },
            new[] { "Bow", "0.8" }, new[] { "IronKnife", "0.8" }, new[] { "Torch", "1" }, new[] { "Arrow", "0.8" } };
        /// <summary>Armour models and the bones of the player's model their meshes are skinned to.</summary>
        static readonly string[][] Armour = { new[] { "LeatherHat", "Head" }, new[] { "IronHelmet", "Head" },
            new[] { "LeatherJacket", "Spine", "arm1", "arm2" }, new[] { "FurCoat", "Spine", "arm1", "arm2" },
            new[] { "LeatherBoots", "Foot_L", "Foot_R" }, new[] { "IronBoots", "Foot_L", "Foot_R" } };

        /// <summary>
        /// Each call hands Engine a path and a factory delegate rather than a built object, so the
        /// factory runs only when Engine invokes it.
        /// </summary>
        public static void Register()
        {
            // The loop value is copied into a local so each lambda captures its own id.
            foreach (string tile in Tiles) { string id = tile; Engine.RegisterPrefab("Prefabs/Tiles/" + id, () => Tile(id)); }
            foreach (string[] m in Mining) { string[] node = m; Engine.RegisterPrefab("Prefabs/Environment/" + node[0], () => MiningNode(node[0], node[1])); }
            Engine.RegisterPrefab("Prefabs/Environment/Rock01", () => Obstacle("Rock01", 2f));
            Engine.RegisterPrefab("Prefabs/Environment/PlaneTail01", PlaneTail);
            Engine.RegisterPrefab("Prefabs/Houses/House01", House);
            // The arguments are health, speed, and the minimum and maximum bite; Hare and Deer
            // have a bite range of 0 to 0.
            Engine.RegisterPrefab("Prefabs/Creatures/Wolf", () => Creature<WolfLogic, AggressiveType>("Wolf", 60f, 5f, 6f, 12f));
            Engine.RegisterPrefab("Prefabs/Creatures/Hare", () => Creature<CreatureLogic, CowardType>("Hare", 20f, 6f, 0f, 0f));
            Engine.RegisterPrefab("Prefabs/Creatures/Deer", () => Creature<CreatureLogic, CowardType>("Deer", 50f, 6f, 0f, 0f));
            Engine.RegisterPrefab("Prefabs/Creatures/Boar", () => Creature<CreatureLogic, PassiveType>("Boar", 80f, 4f, 5f, 10f));
            Engine.RegisterPrefab("Prefabs/Items/ThrowItem", ThrowItem);
            foreach (string item in new[] { "CannedFood", "Flask" }) { string id = item; Engine.RegisterPrefab("Prefabs/Items/" + id, () => Model(id)); }
            // Parsing with the invariant culture reads "1.2" as 1.2 under any system locale,
            // including ones that use a comma as the decimal mark.
            foreach (string[] w in Weapons) { string[] weapon = w; Engine.RegisterPrefab("Prefabs/Weapons/" + weapon[0], () => Weapon(weapon[0], float.Parse(weapon[1], System.Globalization.CultureInfo.InvariantCulture))); }
            // The whole array is passed so ArmourModel receives both the model name and the bone
            // names.
            foreach (string[] a in Armour) { string[] armour = a; Engine.RegisterPrefab("Prefabs/Armor/" + armour[0], () => ArmourModel(armour)); }
            foreach (string trap in new[] { "SnareTrap", "SpikeTrap" }) { string id = trap; Engine.RegisterPrefab("Prefabs/Traps/" + id, () => Trap(id)); }
            Engine.RegisterPrefab("Prefabs/Builds/shelter", () => Build<BuildLogic>("shelter", 3));
            Engine.RegisterPrefab("Prefabs/Builds/workshop", () => Build<BuildLogic>("workshop", 2));
            Engine.RegisterPrefab("Prefabs/Builds/campfire", Campfire);
            Engine.RegisterPrefab("Prefabs/Effects/Punch", Punch);
            Engine.RegisterPrefab("Prefabs/Effects/StunAura", StunAura);
            Engine.RegisterPrefab("Prefabs/UI/PopUpWorldText", PopUpWorldText);
        }

        // ------------------------------------------------------------ the player

        public static GameObject Player()
        {
            // The "Player" tag is what TextScreen looks up, and it matches the creatures'
            // HitableTags and EscapableTags.
            var go = new GameObject("PlayerPrefab") { tag = "Player", layer = LayerMask.NameToLayer("Player") };
            Set(go.AddComponent<PlayerInventory>(), "inventorySlotSize", 8);
            var stats = go.AddComponent<PlayerStats>();
            // Each hit's force is drawn from the range 4 to 8.
            stats.AttackForce.MinValue = 4f;
            stats.AttackForce.MaxValue = 8f;
            var equipment = go.AddComponent<PlayerEquipment>();
            var logic = go.AddComponent<PlayerLogic>();
            Set(logic, "actorID", "Player");
            go.AddComponent<PlayerCommunicationComponent>();
            // The ragdoll capsule is added before the CharacterController, as its summary
            // requires.
            Ragdoll(go);
            var body = go.AddComponent<CharacterController>();
            // With its centre 1 up and a height of 2, the controller spans from the feet at 0 to
            // 2; these are the same dimensions as the ragdoll capsule.
            body.center = new Vector3(0f, 1f, 0f);
            body.height = 2f;
            body.radius = 0.4f;
            var rigidbody = go.AddComponent<Rigidbody>();
            // The body is kinematic, so forces do not move it while the CharacterController does;
            // RagdollEnabler receives this same Rigidbody below.
            rigidbody.isKinematic = true;
            go.AddComponent<BuildConstruct>();
            go.AddComponent<GridGraphMover>();

            GameObject model = Child(go, "Model");
            var animator = model.AddComponent<Animator>();
            animator.AddState("Idle");
            animator.AddState("Lying", 1f, "DontMove");
            // StandingUp lasts 2 s, fires OnStanded at its end, and then moves on to Idle.
            animator.AddState("StandingUp", 2f, "DontMove").AddEvent(2f, "OnStanded").next = "Idle";
            // Attack lasts 0.6 s: the hit window runs from 0.2 to 0.4 s, OnEndOfAttackState fires
            // at 0.55 s, and the state returns to Idle at 0.6 s.
            animator.AddState("Attack", 0.6f).AddEvent(0.2f, "OnHitStart").AddEvent(0.4f, "OnHitEnd").AddEvent(0.55f, "OnEndOfAttackState").next = "Idle";
            animator.AddState("Throw", 0.5f).AddEvent(0.3f, "OnThrowWithForce").next = "Idle";
            // OnDodgeStart and OnDodgeEnd bracket the whole 0.5 s of the dodge.
            animator.AddState("Dodge", 0.5f, "DontMove").AddEvent(0f, "OnDodgeStart").AddEvent(0.5f, "OnDodgeEnd").next = "Idle";
            animator.AddState("Stun", 1f, "DontMove").next = "Idle";
            animator.AddState("Eating", 1f).next = "Idle";
            // Attack, Dodge and Stun get a transition with no source state, while Throw and Eating
            // below start only from Idle.
            foreach (string trigger in new[] { "Attack", "Dodge", "Stun" }) animator.AddTransition(null, trigger, trigger);
            foreach (string trigger in new[] { "Throw", "Eating" }) animator.AddTransition("Idle", trigger, trigger);
            // The Lie trigger enters Lying, and StandUp leads from Lying into StandingUp.
            animator.AddTransition(null, "Lying", "Lie");
            animator.AddTransition("Lying", "StandingUp", "StandUp");
            animator.defaultState = "Idle";
            var helper = model.AddComponent<AnimationHealper>();
            // These tags match those given to creatures ("Enemy") and mining nodes ("Mining").
            helper.HitableTags = new List<string> { "Enemy", "Mining" };

            // Each bone object is stored in the equipment member with the same name; arm1 and arm2
            // are also bone names used by the armour models.
            foreach (string bone in new[] { "arm1", "arm2", "palm1", "palm2", "palm12" })
                Set(equipment, bone, Child(model, bone));
            // These bones are only created, not stored; they exist so armour bones with the same
            // names find a match on the player.
            foreach (string bone in new[] { "Head", "Spine", "Foot_L", "Foot_R" }) Child(model, bone);
            // The two palms sit 0.3 to either side, 1 up and 0.5 forward of the model's origin.
            equipment.Palm1.transform.localPosition = new Vector3(0.3f, 1f, 0.5f);
            equipment.Palm2.transform.localPosition = new Vector3(-0.3f, 1f, 0.5f);
            GameObject hand = Child(model, "Hand");
            // With the hand 1 forward and a radius of 0.7, the trigger reaches from 0.3 to 1.7 in
            // front of the player at chest height.
            hand.transform.localPosition = new Vector3(0f, 1f, 1f);
            var handCollider = hand.AddComponent<SphereCollider>();
            handCollider.isTrigger = true;
            handCollider.radius = 0.7f;
            hand.AddComponent<AttackSender>();

            Set(logic, "breatheParticle", Child(go, "Breath").AddComponent<ParticleSystem>());
            var ragdoll = go.AddComponent<RagdollEnabler>();
            // RagdollEnabler is given the same animator, controller and rigidbody that were built
            // above.
            Set(ragdoll, "m_Animator", animator);
            Set(ragdoll, "m_CharacterController", body);
            Set(ragdoll, "m_Rigidbody", rigidbody);
            go.AddComponent<PlayerOverviewController>().playerOverviewObject = Child(go, "Overview");
            GameObject critical = Child(go, "CriticalState");
            var states = critical.AddComponent<CriticalStateScript>();
            states.States = new[] { Child(critical, "State1"), Child(critical, "State2"), Child(critical, "State3") };
            // All three critical-state objects start inactive.
            foreach (GameObject state in states.States) state.SetActive(false);
            var control = go.AddComponent<ControlController>();
            control.currentControlType = ControlController.ControlType.KeyboardNavigation;
            return go;
        }

        /// <summary>The body's own collider, used when it falls as a ragdoll (before the CharacterController, which is also a Collider).</summary>
        static void Ragdoll(GameObject go)
        {
            // The capsule is the same for players and creatures: centred 1 up and 2 tall, so it
            // covers 0 to 2 even where a creature's controller is shorter.
            var collider = go.AddComponent<CapsuleCollider>();
            collider.center = new Vector3(0f, 1f, 0f);
            collider.height = 2f;
            collider.radius = 0.4f;
        }

        static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            // Passing false keeps the child at its parent's origin, so the localPosition values
            // set later are offsets from the parent.
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        // ------------------------------------------------------------ world prefabs

        static GameObject Tile(string id)
        {
            var go = new GameObject(id) { tag = "Floor", layer = LayerMask.NameToLayer("Ground") };
            var floor = go.AddComponent<BoxCollider>();
            // The 50 by 1 by 50 box is centred at -0.51, so its top face lies at -0.01, just below
            // the tile's ground plane.
            floor.center = new Vector3(0f, -0.51f, 0f);
            floor.size = new Vector3(50f, 1f, 50f);
            var tile = go.AddComponent<WorldTile>();
            tile.ID = id;
            // Objects placed on the tile are meant to go under this child, whose transform is
            // handed to the WorldTile.
            Set(tile, "m_DynamicObjects", Child(go, "DynamicObjects").transform);
            // the world's edge: a wall over the whole tile, which no one walks into and no path crosses
            if (id == "Bound") Child(go, "Wall").AddComponent<BoxCollider>().size = new Vector3(50f, 10f, 50f);
            return go;
        }

        static GameObject MiningNode(string id, string actorId)
        {
            // The "Mining" tag is one of the player's HitableTags.
            var go = new GameObject(id) { tag = "Mining", layer = LayerMask.NameToLayer("Mining") };
            var collider = go.AddComponent<CapsuleCollider>();
            collider.radius = 0.5f;
            collider.height = 3f;
            // The capsule, 3 tall and centred 1.5 up, stands from the ground to 3.
            collider.center = new Vector3(0f, 1.5f, 0f);
            go.AddComponent<MiningStats>();
            var logic = go.AddComponent<MiningLogic>();
            logic.ID = id;
            // The actor id is the second entry of the mining row, such as "Tree" for Tree01.
            Set(logic, "actorID", actorId);
            go.AddComponent<Shaker>();
            go.AddComponent<MiningCommunicationComponent>();
            Child(go, "Model").AddComponent<MeshRenderer>();
            return go;
        }

        static GameObject Obstacle(string id, float size)
        {
            var go = new GameObject(id);
            // The box is a cube with side size: 2 for Rock01 and 4 for the plane tail. Its pool ID
            // equals the object name.
            go.AddComponent<BoxCollider>().size = new Vector3(size, size, size);
            go.AddComponent<UnityPoolObject>().ID = id;
            Child(go, "Model").AddComponent<MeshRenderer>();
            return go;
        }

        /// <summary>A creature; its stats hold the balance values, as the prefab's inspector did (tiles copy them into their records).</summary>
        static GameObject Creature<TLogic, TType>(string id, float health, float speed, float minBite, float maxBite) where TLogic : CreatureLogic where TType : AIBase
        {
            // The "Enemy" tag is what the player's AnimationHealper can hit.
            var go = new GameObject(id) { tag = "Enemy", layer = LayerMask.NameToLayer("Enemy") };
            go.AddComponent<CreatureInventory>();
            var stats = go.AddComponent<ActorStats>();
            // Maximum and base health are both set to the creature's health, so a Wolf starts at
            // 60 of 60.
            stats.Health.MaxValue = stats.Health.BaseValue = health;
            // Base speed varies by creature under a shared cap of 20; attack speed starts at 1
            // with a cap of 3.
            stats.Speed.MaxValue = 20f;
            stats.Speed.BaseValue = speed;
            stats.AttackSpeed.MaxValue = 3f;
            stats.AttackSpeed.BaseValue = 1f;
            // Bite force is drawn from this range, for a Wolf 6 to 12 and for a Hare 0 to 0.
            stats.AttackForce.MinValue = minBite;
            stats.AttackForce.MaxValue = maxBite;
            go.AddComponent<MainEquipment>();
            var logic = go.AddComponent<TLogic>();
            logic.ID = id;
            Set(logic, "actorID", id);
            Ragdoll(go);
            var body = go.AddComponent<CharacterController>();
            // The controller is 1.2 tall and centred 0.6 up, so it spans 0 to 1.2.
            body.center = new Vector3(0f, 0.6f, 0f);
            body.height = 1.2f;
            body.radius = 0.5f;
            go.AddComponent<ActorCommunicationComponent>();
            go.AddComponent<CreatureControlController>();

            GameObject model = Child(go, "Model");
            var animator = model.AddComponent<Animator>();
            animator.AddState("Idle");
            // The bite lasts 0.8 s: the hit window runs from 0.3 to 0.5 s, and OnCreatureAttackEnd
            // fires at 0.8 s as the state returns to Idle.
            animator.AddState("Attack", 0.8f, "DontMove").AddEvent(0.3f, "OnHitStart").AddEvent(0.5f, "OnHitEnd").AddEvent(0.8f, "OnCreatureAttackEnd").next = "Idle";
            animator.AddTransition(null, "Attack", "Attack");
            animator.defaultState = "Idle";
            model.AddComponent<AnimationHealper>().HitableTags = new List<string> { "Player" };
            GameObject mouth = Child(model, "Mouth");
            // The mouth sits 0.6 up and 1 forward, with a bite trigger of radius 0.8 around it.
            mouth.transform.localPosition = new Vector3(0f, 0.6f, 1f);
            var bite = mouth.AddComponent<SphereCollider>();
            bite.isTrigger = true;
            bite.radius = 0.8f;
            mouth.AddComponent<AttackSender>();

            GameObject eyes = Child(go, "EnemyDetection");
            eyes.tag = "Vision";
            // The vision trigger is centred 1 up and 0.6 forward with a radius of 8, and it is
            // tagged "Vision".
            eyes.transform.localPosition = new Vector3(0f, 1f, 0.6f);
            var sight = eyes.AddComponent<SphereCollider>();
            sight.isTrigger = true;
            sight.radius = 8f;
            var detection = eyes.AddComponent<EnemyDetection>();
            var ai = go.AddComponent<TType>();
            Set(ai, "enemyDetection", detection);
            ai.speed = 1f; // a unit direction: the Speed stat sets the pace
            ai.repathRate = 0.5f;
            // The creature counts as arrived within 0.5 of its target.
            ai.endReachedDistance = 0.5f;
            ai.canMove = true;
            ai.canSearch = true;
            Set(ai, "EscapableTags", new List<string> { "Player" });
            var ragdoll = go.AddComponent<RagdollEnabler>();
            Set(ragdoll, "m_Animator", animator);
            Set(ragdoll, "m_CharacterController", body);
            Set(ragdoll, "m_Rigidbody", go.AddComponent<Rigidbody>());
            // GetComponent returns the Rigidbody that was just added and handed to RagdollEnabler,
            // so it is that body which becomes kinematic.
            go.GetComponent<Rigidbody>().isKinematic = true;
            // MultiplayerScene receives the creature only after every component and child has been
            // added.
            MultiplayerScene.Creature(go);
            return go;
        }

        static GameObject ThrowItem()
        {
            var go = new GameObject("ThrowItem") { layer = LayerMask.NameToLayer("Usable") };
            go.AddComponent<SphereCollider>().radius = 0.3f;
            // The thrown item is a 0.3-radius ball with a mass of 15, on the Usable layer.
            go.AddComponent<Rigidbody>().mass = 15f;
            go.AddComponent<ThrowItemController>().ID = "ThrowItem";
            go.AddComponent<Usable>();
            go.AddComponent<ThrowItemPickUp>();
            return go;
        }

        /// <summary>A placed build (BuildConstruct): the logic whose actor id is the build id, and one child model per level.</summary>
        static GameObject Build<TLogic>(string id, int levels) where TLogic : BuildLogic
        {
            var go = new GameObject(id) { tag = "Build", layer = LayerMask.NameToLayer("Build") };
            var collider = go.AddComponent<BoxCollider>();
            collider.center = new Vector3(0f, 1.5f, 0f);
            // The 4 by 3 by 4 box, centred 1.5 up, covers the build from the ground to 3.
            collider.size = new Vector3(4f, 3f, 4f);
            go.AddComponent<MainStats>();
            go.AddComponent<BaseCommunicationComponent>();
            // Only the shelter gets a ShelterInventory.
            if (id == "shelter") go.AddComponent<ShelterInventory>();
            Set(go.AddComponent<TLogic>(), "actorID", id);
            go.AddComponent<BuildObject>();
            go.AddComponent<Usable>();
            go.AddComponent<BuildEntrance>();
            // Level children are numbered from 1, so the shelter gets Level1 to Level3 and the
            // workshop gets Level1 and Level2.
            for (int level = 1; level <= levels; level++) Child(go, "Level" + level).AddComponent<MeshRenderer>();
            MultiplayerScene.Build(go);
            return go;
        }

        static GameObject Campfire()
        {
            var go = new GameObject("campfire") { tag = "Bonfire", layer = LayerMask.NameToLayer("Build") };
            go.AddComponent<SphereCollider>().radius = 1f;
            go.AddComponent<MainStats>();
            go.AddComponent<BaseCommunicationComponent>();
            var logic = go.AddComponent<BonfireLogic>();
            Set(logic, "actorID", "campfire");
            go.AddComponent<BuildObject>();
            go.AddComponent<mBonfire>();
            MultiplayerScene.Build(go);
            go.AddComponent<Usable>();
            GameObject level = Child(go, "Level1");
            level.AddComponent<MeshRenderer>();
            level.AddComponent<MeshFilter>();
            GameObject fire = Child(level, "Fire");
            fire.AddComponent<Light>();
            fire.AddComponent<ParticleSystem>();
            // The fire's light and particles start inactive, and the fire object is given to
            // BonfireLogic as m_Fire.
            fire.SetActive(false);
            Set(logic, "m_Fire", fire);
            return go;
        }

        /// <summary>
        /// The house: a trigger volume (entering starts its quest), stage 0 (the ground floor, with a cupboard to search) and stage 1
        /// (the attic), the secret room's console (used, it ends the game), and the front door with the volumes just inside and outside
        /// it that show and hide the ground floor (the outside one, the house's entrance, also brings the player's thought on it).
        /// </summary>
        static GameObject House()
        {
            var go = new GameObject("House01") { tag = "House" };
            var volume = go.AddComponent<BoxCollider>();
            volume.isTrigger = true;
            volume.center = new Vector3(0f, 1.5f, 0f);
            // The trigger covers 8 by 3 by 8, so it extends 4 on each side of the house's origin.
            volume.size = new Vector3(8f, 3f, 8f);
            var house = go.AddComponent<House.HouseObject>();
            house.ID = "House01";
            Set(house, "m_HouseId", 1);

            GameObject cupboard = Child(go, "Cupboard");
            cupboard.tag = "QuestUsable";
            cupboard.layer = LayerMask.NameToLayer("Usable");
            cupboard.transform.localPosition = new Vector3(2f, 0f, 2f);
            cupboard.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 0.6f);
            // Searching the cupboard uses the quest id "Item:CannedFood".
            Set(cupboard.AddComponent<QuestUsable>(), "m_IdString", "Item:CannedFood");
            // Stage 0 receives the cupboard's QuestUsable, and stage 1 (the attic) receives none.
            var stages = new List<House.HouseStage> { Stage(go, 0, cupboard.GetComponent<QuestUsable>()), Stage(go, 1, null) };
            // Passing true keeps the cupboard's world position; since stages sit at the house
            // origin, it stays at local (2, 0, 2), now under stage 0.
            cupboard.transform.SetParent(stages[0].transform, true);
            Set(house, "stages", stages);

            GameObject room = Child(go, "SecretRoom");
            room.transform.localPosition = new Vector3(-2f, 0f, 2f);
            GameObject console = Child(room, "Console");
            console.layer = LayerMask.NameToLayer("Usable");
            console.AddComponent<BoxCollider>().size = new Vector3(1f, 1.2f, 0.6f);
            console.AddComponent<Usable>();
            var blink = console.AddComponent<EmissionMaterialBlink>();
            // The two screen materials are loaded from Resources and shared by the console's
            // renderer and the blink component.
            var screens = new List<Material> { Resources.Load<Material>("Materials/SecretRoom/Screen1"), Resources.Load<Material>("Materials/SecretRoom/Screen2") };
            console.AddComponent<MeshRenderer>().sharedMaterials = screens.ToArray();
            var lamps = new List<Light> { Child(room, "Lamp1").AddComponent<Light>(), Child(room, "Lamp2").AddComponent<Light>() };
            // Both lamps start with an intensity of 0.
            lamps.ForEach(lamp => lamp.intensity = 0f);
            Set(blink, "mainMat", Resources.Load<Material>("Materials/SecretRoom/Walls"));
            Set(blink, "mainColor", Color.white);
            Set(blink, "Lights", lamps);
            Set(blink, "Materials", screens);
            // The two colours go beside the two screen materials.
            Set(blink, "MatColors", new List<Color> { Color.green, Color.red });

            GameObject door = Child(go, "Door");
            door.layer = LayerMask.NameToLayer("Door");
            // At z -4, the door lies on the edge of the 8-wide house volume.
            door.transform.localPosition = new Vector3(0f, 0f, -4f);
            var doorCollider = door.AddComponent<BoxCollider>();
            doorCollider.center = new Vector3(0f, 1.1f, 0f);
            // The door box, 2.2 tall and centred 1.1 up, spans from the floor to 2.2.
            doorCollider.size = new Vector3(1.2f, 2.2f, 0.2f);
            var doorUsable = door.AddComponent<House.Door>();
            GameObject pivot = Child(door, "Pivot");
            pivot.AddComponent<MeshRenderer>();
            Set(doorUsable, "m_DoorPivot", pivot.transform);
            // Entry is at door z +2 (house z -2, inside), and the exit volume is at door z -2
            // (house z -6, outside).
            Set(doorUsable, "m_EntryCollider", Volume(door, "Entry", 2f));
            BoxCollider entrance = Volume(door, "Exit", -2f);
            // Reaching the outside volume shows the thought "HouseFound".
            Set(entrance.gameObject.AddComponent<Assets.Scripts.MindShowTrigger>(), "m_MindId", "HouseFound");
            Set(doorUsable, "m_ExitCollider", entrance);
            // Stage 0 is the stage the door shows and hides.
            Set(doorUsable, "viewStage", stages[0]);
            Set(house, "m_Door", doorUsable);
            return go;
        }

        static House.HouseStage Stage(GameObject house, int id, QuestUsable usable)
        {
            GameObject go = Child(house, "Stage" + id);
            var stage = go.AddComponent<House.HouseStage>();
            Set(stage, "id", id);
            // Each stage has one roof renderer in alphaRenderers and one walls renderer, each on
            // its own child.
            Set(stage, "alphaRenderers", new Renderer[] { Child(go, "Roof").AddComponent<MeshRenderer>() });
            Set(stage, "wallsRenderer", new Renderer[] { Child(go, "Walls").AddComponent<MeshRenderer>() });
            Set(stage, "m_QuestUsable", usable);
            return stage;
        }

        static BoxCollider Volume(GameObject door, string name, float z)
        {
            GameObject go = Child(door, name);
            // The 2 m cube is centred 1 up and offset along the door's z, so the two volumes sit
            // on opposite sides of the door.
            go.transform.localPosition = new Vector3(0f, 1f, z);
            var collider = go.AddComponent<BoxCollider>();
            collider.isTrigger = true;
            collider.size = new Vector3(2f, 2f, 2f);
            return collider;
        }

        /// <summary>The plane's tail: an obstacle whose wreck the player can inspect (a quest usable).</summary>
        static GameObject PlaneTail()
        {
            // The tail starts as a 4 m pooled obstacle, and its tag and layer are then replaced to
            // make it a quest usable.
            GameObject go = Obstacle("PlaneTail01", 4f);
            go.tag = "QuestUsable";
            go.layer = LayerMask.NameToLayer("Usable");
            Set(go.AddComponent<QuestUsable>(), "m_IdString", "PlaneTail:Inspect");
            return go;
        }

        /// <summary>A trap as it stands in the world: its light beside the trap itself (a trigger that arms when the player steps in).</summary>
        static GameObject Trap(string id)
        {
            var go = new GameObject(id);
            go.AddComponent<UnityPoolObject>().ID = id;
            Child(go, "Light").AddComponent<Light>().color = Color.green;
            GameObject trap = Child(go, "Trap");
            var trigger = trap.AddComponent<SphereCollider>();
            trigger.isTrigger = true;
            trigger.radius = 1f;
            var controller = trap.AddComponent<TrapController>();
            // These ids match the ids of the four creature prefabs.
            Set(controller, "AvailvableIds", new List<string> { "Wolf", "Hare", "Deer", "Boar" });
            // The controller is given the same radius-1 trigger built above.
            Set(controller, "coll", trigger);
            Child(trap, "Model").AddComponent<MeshRenderer>();
            return go;
        }

        /// <summary>A weapon model held in a palm: child 0 is the blade, whose trigger (off until a swing) hits through its AttackSender.</summary>
        static GameObject Weapon(string id, float reach)
        {
            var go = new GameObject(id);
            GameObject blade = Child(go, "Blade");
            // The blade is centred at half its reach and is reach long, so it spans from the grip
            // out to the reach: 0 to 2 for the Spear.
            blade.transform.localPosition = new Vector3(0f, 0f, reach / 2f);
            var collider = blade.AddComponent<BoxCollider>();
            collider.size = new Vector3(0.3f, 0.3f, reach);
            // The blade's collider starts disabled.
            collider.enabled = false;
            blade.AddComponent<AttackSender>();
            blade.AddComponent<MeshRenderer>();
            // Only the torch gets a DurabilityDecrease component.
            if (id == "Torch") go.AddComponent<DurabilityDecrease>();
            return go;
        }

        /// <summary>An armour model: its own copy of the bones it is skinned to (matched by name on the wearer) and the skinned mesh.</summary>
        static GameObject ArmourModel(string[] armour)
        {
            var go = new GameObject(armour[0]);
            // There is one bone per name after the first entry; LeatherJacket gets Spine, arm1 and
            // arm2, with Spine as the root bone.
            var bones = new Transform[armour.Length - 1];
            for (int i = 1; i < armour.Length; i++) bones[i - 1] = Child(go, armour[i]).transform;
            var mesh = Child(go, "Mesh").AddComponent<SkinnedMeshRenderer>();
            // A new mesh named after the armour is created for the renderer.
            mesh.sharedMesh = new Mesh { name = armour[0] };
            mesh.bones = bones;
            mesh.rootBone = bones[0];
            return go;
        }

        static GameObject Model(string id)
        {
            var go = new GameObject(id);
            // A 0.4 m box collider surrounds the item.
            go.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.4f);
            Child(go, "Model").AddComponent<MeshRenderer>();
            return go;
        }

        static GameObject StunAura()
        {
            var go = new GameObject("StunAura");
            go.AddComponent<SetIEffectOverHead>();
            go.AddComponent<ParticleSystem>();
            return go;
        }

        static GameObject Punch()
        {
            var go = new GameObject("Punch");
            var animator = go.AddComponent<Animator>();
            animator.AddState("Idle");
            // Default and Crit both last 0.5 s, fire Push at their end, and return to Idle.
            animator.AddState("Default", 0.5f).AddEvent(0.5f, "Push").next = "Idle";
            animator.AddState("Crit", 0.5f).AddEvent(0.5f, "Push").next = "Idle";
            animator.AddTransition(null, "Default", "Default");
            animator.AddTransition(null, "Crit", "Crit");
            animator.defaultState = "Idle";
            go.AddComponent<PunchEffect>().ID = "Punch";
            return go;
        }

        static GameObject PopUpWorldText()
        {
            GameObject go = Canvas("PopUpWorldText");
            // The canvas renders in world space, so the text shows at its spot in the scene.
            go.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
            var text = Ui("Text", go.transform).AddComponent<Text>();
            var image = Ui("Image", go.transform).AddComponent<Image>();
            var controller = go.AddComponent<PopUpWorldTextController>();
            controller.ID = "PopUpWorldText";
            Set(controller, "textObj", text);
            Set(controller, "imageObj", image);
            var animator = go.AddComponent<Animator>();
            // Show is the default state, so it starts at once: it runs 2 s with an alpha curve
            // going from 1 to 0 and fires Push at 2 s, with no next state.
            animator.AddState("Show", 2f).AddCurve("alpha", 1f, 0f).AddEvent(2f, "Push");
            animator.defaultState = "Show";
            return go;
        }

    }
}
