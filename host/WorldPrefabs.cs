// The world's prefabs as the prefab files would hold them: the player, tiles, environment, creatures and world items.
// What animation clips did is given to each Animator as states and events.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WorldGeneration;
using static Host.Scenes;

namespace Host
{
    public static class WorldPrefabs
    {
        static readonly string[] Tiles = { "Bound", "Forest", "Meadow", "Rocks", "StartCamp", "PlaneTail", "HouseTile", "WolfDen" };
        static readonly string[][] Mining = { new[] { "Tree01", "Tree", "Wood" }, new[] { "Stone01", "Stone", "Stone" },
            new[] { "IronOre01", "IronOre", "Iron" }, new[] { "Bush01", "Bush", "Berries" } };

        public static void Register()
        {
            foreach (string tile in Tiles) { string id = tile; Engine.RegisterPrefab("Prefabs/Tiles/" + id, () => Tile(id)); }
            foreach (string[] m in Mining) { string[] node = m; Engine.RegisterPrefab("Prefabs/Environment/" + node[0], () => MiningNode(node[0], node[1])); }
            Engine.RegisterPrefab("Prefabs/Environment/Rock01", () => Obstacle("Rock01", 2f));
            Engine.RegisterPrefab("Prefabs/Environment/PlaneTail01", () => Obstacle("PlaneTail01", 4f));
            Engine.RegisterPrefab("Prefabs/Houses/House01", () => Obstacle("House01", 5f));
            Engine.RegisterPrefab("Prefabs/Creatures/Wolf", () => Creature<WolfLogic, AggressiveType>("Wolf", 4f));
            Engine.RegisterPrefab("Prefabs/Creatures/Hare", () => Creature<CreatureLogic, CowardType>("Hare", 5f));
            Engine.RegisterPrefab("Prefabs/Creatures/Deer", () => Creature<CreatureLogic, CowardType>("Deer", 5f));
            Engine.RegisterPrefab("Prefabs/Creatures/Boar", () => Creature<CreatureLogic, PassiveType>("Boar", 3f));
            Engine.RegisterPrefab("Prefabs/Items/ThrowItem", ThrowItem);
            Engine.RegisterPrefab("Prefabs/Effects/Punch", Punch);
            Engine.RegisterPrefab("Prefabs/UI/PopUpWorldText", PopUpWorldText);
        }

        // ------------------------------------------------------------ the player

        public static GameObject Player()
        {
            var go = new GameObject("PlayerPrefab") { tag = "Player", layer = LayerMask.NameToLayer("Player") };
            Set(go.AddComponent<PlayerInventory>(), "inventorySlotSize", 8);
            go.AddComponent<PlayerStats>();
            var equipment = go.AddComponent<PlayerEquipment>();
            var logic = go.AddComponent<PlayerLogic>();
            Set(logic, "actorID", "Player");
            go.AddComponent<PlayerCommunicationComponent>();
            Ragdoll(go);
            var body = go.AddComponent<CharacterController>();
            body.center = new Vector3(0f, 1f, 0f);
            body.height = 2f;
            body.radius = 0.4f;
            var rigidbody = go.AddComponent<Rigidbody>();
            rigidbody.isKinematic = true;
            go.AddComponent<BuildConstruct>();
            go.AddComponent<GridGraphMover>();

            GameObject model = Child(go, "Model");
            var animator = model.AddComponent<Animator>();
            animator.AddState("Idle");
            animator.AddState("Lying", 1f, "DontMove");
            animator.AddState("StandingUp", 2f, "DontMove").AddEvent(2f, "OnStanded").next = "Idle";
            animator.AddState("Attack", 0.6f).AddEvent(0.2f, "OnHitStart").AddEvent(0.4f, "OnHitEnd").AddEvent(0.55f, "OnEndOfAttackState").next = "Idle";
            animator.AddState("Throw", 0.5f).AddEvent(0.3f, "OnThrowWithForce").next = "Idle";
            animator.AddState("Dodge", 0.5f, "DontMove").AddEvent(0f, "OnDodgeStart").AddEvent(0.5f, "OnDodgeEnd").next = "Idle";
            animator.AddState("Stun", 1f, "DontMove").next = "Idle";
            animator.AddState("Eating", 1f).next = "Idle";
            foreach (string trigger in new[] { "Attack", "Throw", "Dodge", "Stun", "Eating" }) animator.AddTransition(null, trigger, trigger);
            animator.AddTransition(null, "Lying", "Lie");
            animator.AddTransition("Lying", "StandingUp", "StandUp");
            animator.defaultState = "Idle";
            var helper = model.AddComponent<AnimationHealper>();
            helper.HitableTags = new List<string> { "Enemy", "Mining" };

            foreach (string bone in new[] { "arm1", "arm2", "palm1", "palm2", "palm12" })
                Set(equipment, bone, Child(model, bone));
            GameObject hand = Child(model, "Hand");
            hand.transform.localPosition = new Vector3(0f, 1f, 0.8f);
            var handCollider = hand.AddComponent<SphereCollider>();
            handCollider.isTrigger = true;
            handCollider.radius = 0.6f;
            hand.AddComponent<AttackSender>();

            Set(logic, "breatheParticle", Child(go, "Breath").AddComponent<ParticleSystem>());
            var ragdoll = go.AddComponent<RagdollEnabler>();
            Set(ragdoll, "m_Animator", animator);
            Set(ragdoll, "m_CharacterController", body);
            Set(ragdoll, "m_Rigidbody", rigidbody);
            go.AddComponent<PlayerOverviewController>().playerOverviewObject = Child(go, "Overview");
            GameObject critical = Child(go, "CriticalState");
            var states = critical.AddComponent<CriticalStateScript>();
            states.States = new[] { Child(critical, "State1"), Child(critical, "State2"), Child(critical, "State3") };
            var control = go.AddComponent<ControlController>();
            control.currentControlType = ControlController.ControlType.KeyboardNavigation;
            MultiplayerScene.Player(go);
            return go;
        }

        /// <summary>The body's own collider, used when it falls as a ragdoll (before the CharacterController, which is also a Collider).</summary>
        static void Ragdoll(GameObject go)
        {
            var collider = go.AddComponent<CapsuleCollider>();
            collider.center = new Vector3(0f, 1f, 0f);
            collider.height = 2f;
            collider.radius = 0.4f;
        }

        static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        // ------------------------------------------------------------ world prefabs

        static GameObject Tile(string id)
        {
            var go = new GameObject(id) { tag = "Floor", layer = LayerMask.NameToLayer("Ground") };
            var floor = go.AddComponent<BoxCollider>();
            floor.center = new Vector3(0f, -0.51f, 0f);
            floor.size = new Vector3(50f, 1f, 50f);
            var tile = go.AddComponent<WorldTile>();
            tile.ID = id;
            Set(tile, "m_DynamicObjects", Child(go, "DynamicObjects").transform);
            return go;
        }

        static GameObject MiningNode(string id, string actorId)
        {
            var go = new GameObject(id) { tag = "Mining", layer = LayerMask.NameToLayer("Mining") };
            var collider = go.AddComponent<CapsuleCollider>();
            collider.radius = 0.5f;
            collider.height = 3f;
            collider.center = new Vector3(0f, 1.5f, 0f);
            go.AddComponent<MiningStats>();
            var logic = go.AddComponent<MiningLogic>();
            logic.ID = id;
            Set(logic, "actorID", actorId);
            go.AddComponent<Shaker>();
            go.AddComponent<MiningCommunicationComponent>();
            Child(go, "Model").AddComponent<MeshRenderer>();
            return go;
        }

        static GameObject Obstacle(string id, float size)
        {
            var go = new GameObject(id);
            go.AddComponent<BoxCollider>().size = new Vector3(size, size, size);
            go.AddComponent<UnityPoolObject>().ID = id;
            Child(go, "Model").AddComponent<MeshRenderer>();
            return go;
        }

        static GameObject Creature<TLogic, TType>(string id, float speed) where TLogic : CreatureLogic where TType : AIBase
        {
            var go = new GameObject(id) { tag = "Enemy", layer = LayerMask.NameToLayer("Enemy") };
            go.AddComponent<CreatureInventory>();
            go.AddComponent<ActorStats>();
            go.AddComponent<MainEquipment>();
            var logic = go.AddComponent<TLogic>();
            logic.ID = id;
            Set(logic, "actorID", id);
            Ragdoll(go);
            var body = go.AddComponent<CharacterController>();
            body.center = new Vector3(0f, 0.6f, 0f);
            body.height = 1.2f;
            body.radius = 0.5f;
            go.AddComponent<ActorCommunicationComponent>();
            go.AddComponent<CreatureControlController>();

            GameObject model = Child(go, "Model");
            var animator = model.AddComponent<Animator>();
            animator.AddState("Idle");
            animator.AddState("Attack", 0.8f, "DontMove").AddEvent(0.3f, "OnHitStart").AddEvent(0.5f, "OnHitEnd").AddEvent(0.8f, "OnCreatureAttackEnd").next = "Idle";
            animator.AddTransition(null, "Attack", "Attack");
            animator.defaultState = "Idle";
            model.AddComponent<AnimationHealper>().HitableTags = new List<string> { "Player" };
            GameObject mouth = Child(model, "Mouth");
            mouth.transform.localPosition = new Vector3(0f, 0.6f, 0.9f);
            var bite = mouth.AddComponent<SphereCollider>();
            bite.isTrigger = true;
            bite.radius = 0.5f;
            mouth.AddComponent<AttackSender>();

            GameObject eyes = Child(go, "EnemyDetection");
            eyes.transform.localPosition = new Vector3(0f, 1f, 0f);
            var sight = eyes.AddComponent<SphereCollider>();
            sight.isTrigger = true;
            sight.radius = 8f;
            var detection = eyes.AddComponent<EnemyDetection>();
            var ai = go.AddComponent<TType>();
            Set(ai, "enemyDetection", detection);
            ai.speed = speed;
            ai.repathRate = 0.5f;
            ai.endReachedDistance = 1.5f;
            ai.canMove = true;
            ai.canSearch = true;
            Set(ai, "EscapableTags", new List<string> { "Player" });
            var ragdoll = go.AddComponent<RagdollEnabler>();
            Set(ragdoll, "m_Animator", animator);
            Set(ragdoll, "m_CharacterController", body);
            Set(ragdoll, "m_Rigidbody", go.AddComponent<Rigidbody>());
            go.GetComponent<Rigidbody>().isKinematic = true;
            return go;
        }

        static GameObject ThrowItem()
        {
            var go = new GameObject("ThrowItem") { layer = LayerMask.NameToLayer("Usable") };
            go.AddComponent<SphereCollider>().radius = 0.3f;
            go.AddComponent<Rigidbody>().mass = 15f;
            go.AddComponent<ThrowItemController>().ID = "ThrowItem";
            go.AddComponent<Usable>();
            go.AddComponent<ThrowItemPickUp>();
            return go;
        }

        static GameObject Punch()
        {
            var go = new GameObject("Punch");
            var animator = go.AddComponent<Animator>();
            animator.AddState("Idle");
            animator.AddState("Default", 0.5f).next = "Idle";
            animator.AddState("Crit", 0.5f).next = "Idle";
            animator.AddTransition(null, "Default", "Default");
            animator.AddTransition(null, "Crit", "Crit");
            go.AddComponent<PunchEffect>().ID = "Punch";
            return go;
        }

        static GameObject PopUpWorldText()
        {
            GameObject go = Canvas("PopUpWorldText");
            go.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
            var text = Ui("Text", go.transform).AddComponent<Text>();
            var image = Ui("Image", go.transform).AddComponent<Image>();
            var controller = go.AddComponent<PopUpWorldTextController>();
            controller.ID = "PopUpWorldText";
            Set(controller, "textObj", text);
            Set(controller, "imageObj", image);
            return go;
        }

    }
}
