// The stage's rooms, as the project's room prefabs and the stage scene hold them: the room a run starts in and the rooms
// LevelManager generates at the open connectors of the room the player enters (normal rooms, the extraction rooms whose exits
// are the save and kill routes, the boss rooms, and Endless mode's single rooms), each with its walls, camera bounds, A* grid,
// spawn points, connectors with their door indicators, and the gates it closes; the stages' victims and the arrow that points
// at one; and what the challenge rooms' modifiers and rewards spawn (the eclipse curtain, the hazards, the toxic haze, the
// reward effects).
using System;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using NoxCodex;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using static Host.SceneKit;
using Object = UnityEngine.Object;

namespace Host
{
    public static class StageRooms
    {
        /// <summary>A room is 24 by 14 inside its walls, an extraction room 48 by 24 (its victim waits at the far end, out of
        /// sight of the way in); a door is 4 wide.</summary>
        static readonly Vector2 RoomSize = new Vector2(24f, 14f), ExtractionRoomSize = new Vector2(48f, 24f);
        const float DoorWidth = 4f;

        /// <summary>The victims of the stages (VictimData "&lt;name&gt; Victim" in Assets/Data/Victims), whose prefabs go by the same name.</summary>
        static readonly string[] VictimNames =
        {
            "Tourist", "Group Therapy Leader", "Cheerleader", "Foodie", "Escapee", "Apartment Resident", "Kate Quincy",
            "Noblewoman", "Dollymop", "Rebecca", "Robert"
        };

        /// <summary>A door of a room: its side, and for an extraction room's exit, whether it is the save route or the kill route.</summary>
        readonly struct Door
        {
            public readonly string Side;
            public readonly bool ExtractionPoint, SavePath;

            public Door(string side, bool extractionPoint = false, bool savePath = false)
            {
                Side = side;
                ExtractionPoint = extractionPoint;
                SavePath = savePath;
            }

            public bool Horizontal => Side == "Top" || Side == "Bottom";

            /// <summary>Where its connector is, in the middle of its wall, in a room of that size.</summary>
            public Vector2 Position(Vector2 size) => Side switch
            {
                "Top" => new Vector2(0f, size.y / 2f + 0.5f),
                "Bottom" => new Vector2(0f, -size.y / 2f - 0.5f),
                "Left" => new Vector2(-size.x / 2f - 0.5f, 0f),
                _ => new Vector2(size.x / 2f + 0.5f, 0f)
            };
        }

        enum Kind { Normal, Extraction, Boss, Endless }

        /// <summary>The side a room generated on one side of the current room comes in by.</summary>
        static readonly Dictionary<string, string> Opposite = new Dictionary<string, string>
        {
            ["Top"] = "Bottom", ["Bottom"] = "Top", ["Left"] = "Right", ["Right"] = "Left"
        };

        static RoomGate s_GateTop, s_GateSide;
        static List<GameObject> s_Rooms, s_EndlessRooms;
        static Dictionary<string, GameObject> s_ExtractionRooms, s_BossRooms;
        static Dictionary<string, Dictionary<string, GameObject>> s_BossRoomsOfBoss;
        static VictimEdgeTracker s_VictimArrow;

        /// <summary>Builds the room prefabs, the victims and the challenge rooms' props, before the data that names them loads.</summary>
        public static void Register()
        {
            s_GateTop = Gate("Gate Top");
            s_GateSide = Gate("Gate Side");
            StandIn.Assets.Register("ConnectorIndicator", ConnectorIndicator());

            s_Rooms = new List<GameObject>
            {
                Room(true, "Crossroads", Kind.Normal, Doors("Top", "Bottom", "Left", "Right")).gameObject,
                Room(true, "North-South Hall", Kind.Normal, Doors("Top", "Bottom")).gameObject,
                Room(true, "East-West Hall", Kind.Normal, Doors("Left", "Right")).gameObject,
                Room(true, "North-East Corner", Kind.Normal, Doors("Top", "Right")).gameObject,
                Room(true, "South-West Corner", Kind.Normal, Doors("Bottom", "Left")).gameObject
            };

            // Generated on a side of the current room, an extraction room comes in by the opposite side; its two other exits are
            // the save route and the kill route. A boss room has only its way in.
            s_ExtractionRooms = new Dictionary<string, GameObject>();
            s_BossRooms = new Dictionary<string, GameObject>();
            s_BossRoomsOfBoss = new Dictionary<string, Dictionary<string, GameObject>>();
            foreach (var (side, entry) in Opposite)
            {
                bool vertical = side == "Top" || side == "Bottom";
                s_ExtractionRooms[side] = Room(true, "Extraction Room " + side, Kind.Extraction,
                    new Door(entry),
                    new Door(vertical ? "Left" : "Top", true, true),
                    new Door(vertical ? "Right" : "Bottom", true, false)).gameObject;
                s_BossRooms[side] = Room(true, "Boss Room " + side, Kind.Boss, new Door(entry)).gameObject;
            }

            s_EndlessRooms = new List<GameObject> { Room(true, "Endless Arena", Kind.Endless).gameObject };

            foreach (string victim in VictimNames) VictimPrefab(victim + " Victim");
            s_VictimArrow = VictimArrow();
            ChallengeRoomProps();
        }

        /// <summary>The room the stage scene starts in: open to the top, the left and the right (Endless mode replaces it by
        /// one of its arenas).</summary>
        public static RoomSegments StartRoom(LevelData level) =>
            Room(false, "Start Room", level.IsEndless ? Kind.Endless : Kind.Normal, level.IsEndless ? new Door[0] : Doors("Top", "Left", "Right"));

        /// <summary>The rooms LevelManager generates from (its serialized room prefabs), and the victim arrow the gameplay
        /// manager's object holds.</summary>
        public static void Configure(LevelManager levelManager, LevelData level)
        {
            levelManager.Set("_roomSegments", (level.IsEndless ? s_EndlessRooms : s_Rooms).ToList())
                .Set("_extractionForTop", s_ExtractionRooms["Top"])
                .Set("_extractionForBottom", s_ExtractionRooms["Bottom"])
                .Set("_extractionForLeft", s_ExtractionRooms["Left"])
                .Set("_extractionForRight", s_ExtractionRooms["Right"]);
            SetBossRooms(levelManager, level.Boss);

            var gameplay = Object.FindObjectOfType<GameplayManager>();
            gameplay.gameObject.AddComponent<VictimArrowManager>().victimArrowConnector = s_VictimArrow;
        }

        /// <summary>The boss rooms of a stage: those of its boss, with the waypoints that boss moves between, where it asks for its own.</summary>
        public static void SetBossRooms(LevelManager levelManager, Enemy boss)
        {
            var rooms = s_BossRooms;
            if (boss != null && StageBosses.BossWaypoints(boss).Length > 0 && !s_BossRoomsOfBoss.TryGetValue(boss.name, out rooms))
            {
                rooms = Opposite.ToDictionary(p => p.Key, p =>
                {
                    var room = Room(true, "Boss Room " + p.Key + " (" + boss.name + ")", Kind.Boss, new Door(p.Value));
                    StageBosses.PlaceBossWaypoints(room, boss);
                    return room.gameObject;
                });
                s_BossRoomsOfBoss[boss.name] = rooms;
            }
            levelManager.Set("_bossRoomForTop", rooms["Top"])
                .Set("_bossRoomForBottom", rooms["Bottom"])
                .Set("_bossRoomForLeft", rooms["Left"])
                .Set("_bossRoomForRight", rooms["Right"]);
        }

        static Door[] Doors(params string[] sides) => sides.Select(s => new Door(s)).ToArray();

        /// <summary>A room: its walls (on "Environment", open where its doors are), the camera bounds (the room with its walls, so
        /// the view reaches them and the doors), the front wall that fades while the player is behind it, a connector in each
        /// door (a trigger that takes the player into the room generated there) with the gates it closes, the enemies' spawn
        /// points along its edges, the A* grid its enemies walk (which RoomSegments loads as the player enters), where the
        /// player starts and loot appears, and by kind where the victim stands (opposite the way in), where the boss appears
        /// and the waypoints it moves between.</summary>
        static RoomSegments Room(bool prefab, string name, Kind kind, params Door[] doors)
        {
            Vector2 size = kind == Kind.Extraction ? ExtractionRoomSize : RoomSize;
            float halfWidth = size.x / 2f, halfHeight = size.y / 2f;
            GameObject go = prefab ? StandIn.Prefabs.Create(name) : new GameObject(name);
            GameObject Child(GameObject parent, string childName, Vector2 position, params Type[] components)
            {
                var child = prefab ? StandIn.Prefabs.Child(parent, childName, components) : Go(childName, parent.transform, components);
                child.transform.localPosition = position;
                return child;
            }

            var room = go.AddComponent<RoomSegments>();

            var bounds = Child(go, "CameraBounds", Vector2.zero, typeof(PolygonCollider2D)).GetComponent<PolygonCollider2D>();
            bounds.isTrigger = true;
            float viewX = halfWidth + 1f, viewY = halfHeight + 1f;
            bounds.SetPath(0, new[] { new Vector2(-viewX, -viewY), new Vector2(-viewX, viewY), new Vector2(viewX, viewY), new Vector2(viewX, -viewY) });

            var walls = Child(go, "Walls", Vector2.zero);
            foreach (var side in new[] { "Top", "Bottom", "Left", "Right" })
            {
                var wall = new Door(side);
                float length = wall.Horizontal ? size.x + 2f : size.y;
                var segments = doors.Any(d => d.Side == side)
                    ? new[] { (-(length + DoorWidth) / 4f, (length - DoorWidth) / 2f), ((length + DoorWidth) / 4f, (length - DoorWidth) / 2f) }
                    : new[] { (0f, length) };
                for (int i = 0; i < segments.Length; i++)
                {
                    var (offset, span) = segments[i];
                    var along = wall.Horizontal ? new Vector2(offset, 0f) : new Vector2(0f, offset);
                    var segment = Child(walls, "Wall " + side + (segments.Length > 1 ? " " + (i + 1) : ""), wall.Position(size) + along, typeof(BoxCollider2D));
                    segment.layer = LayerMask.NameToLayer("Environment");
                    segment.GetComponent<BoxCollider2D>().size = wall.Horizontal ? new Vector2(span, 1f) : new Vector2(1f, span);
                }
            }

            var topWall = Child(go, "Top Wall", new Vector2(0f, halfHeight + 0.5f), typeof(Tilemap), typeof(TilemapRenderer));
            var fade = Child(go, "Top Wall Fade", new Vector2(0f, halfHeight - 1f), typeof(BoxCollider2D));
            fade.GetComponent<BoxCollider2D>().isTrigger = true;
            fade.GetComponent<BoxCollider2D>().size = new Vector2(size.x, 2f);
            fade.AddComponent<ReduceAlphaOnPlayerEnterTrigger>()
                .Set("_tilemaps", new List<Tilemap> { topWall.GetComponent<Tilemap>() })
                .Set("_spriteRenderers", new List<SpriteRenderer>());
            room.Set("_topWall", topWall.GetComponent<TilemapRenderer>());

            if (doors.Length > 0)
            {
                var connectors = Child(go, "Connectors", Vector2.zero);
                foreach (var door in doors)
                {
                    var connector = Child(connectors, door.Side + "Connector", door.Position(size), typeof(BoxCollider2D));
                    var trigger = connector.GetComponent<BoxCollider2D>();
                    trigger.isTrigger = true;
                    trigger.size = door.Horizontal ? new Vector2(DoorWidth, 1f) : new Vector2(1f, DoorWidth);
                    connector.AddComponent<RoomConnectors>().Set("isExtractionPoint", door.ExtractionPoint).Set("savePathConnector", door.SavePath);
                    switch (door.Side)
                    {
                        case "Top": room.TopConnectorPosition = connector.transform; break;
                        case "Bottom": room.BottomConnectorPosition = connector.transform; break;
                        case "Left": room.LeftConnectorPosition = connector.transform; break;
                        default: room.RightConnectorPosition = connector.transform; break;
                    }
                }
                room.Set("_gateTopPrefab", s_GateTop).Set("_gateSidePrefab", s_GateSide);
            }

            var spawns = Child(go, "SpawnPoints", Vector2.zero);
            var spawnPoints = new List<Transform>();
            for (int i = 0; i < 8; i++)
            {
                float x = -halfWidth + 1f + i * (size.x - 2f) / 7f;
                spawnPoints.Add(Child(spawns, "Spawn Top " + (i + 1), new Vector2(x, halfHeight - 1f)).transform);
                spawnPoints.Add(Child(spawns, "Spawn Bottom " + (i + 1), new Vector2(x, -halfHeight + 1f)).transform);
            }
            room.SpawnPoints = spawnPoints;
            // What OnValidate keeps in the prefab: the spawn points within 2 of the leftmost and rightmost ones.
            float minX = spawnPoints.Min(p => p.localPosition.x), maxX = spawnPoints.Max(p => p.localPosition.x);
            room.SpawnPointsAtEdges = spawnPoints.Where(p => p.localPosition.x - minX < 2f || maxX - p.localPosition.x < 2f).ToList();
            room.Set("<SpawnPointClosestToCenter>k__BackingField", spawnPoints.OrderBy(p => p.localPosition.magnitude).First())
                .Set("<LootItemSpawnTransform>k__BackingField", Child(go, "Loot", new Vector2(0f, -2f)).transform);
            Child(go, "PlayerStart", Vector2.zero);
            room.CameraBoundCollider = bounds;

            // Half-unit nodes over the room and its walls.
            string graph = kind == Kind.Boss ? RoomSegments.BOSS_GRAPH_NAME : "Room";
            room.Set("_pathData", new TextAsset(FormattableString.Invariant($"[{{\"$type\": \"GridGraph\", \"name\": \"{graph}\", \"center\": {{\"x\": 0, \"y\": 0, \"z\": 0}}, \"nodeSize\": 0.5, \"width\": {(int)(2 * size.x + 4)}, \"depth\": {(int)(2 * size.y + 4)}}}]")) { name = name + " Graph" });

            switch (kind)
            {
                case Kind.Extraction:
                    room.isExtractionRoom = true;
                    Vector2 entry = doors[0].Position(size);
                    var victimPos = entry.y != 0f ? new Vector2(0f, -Mathf.Sign(entry.y) * (halfHeight - 1.5f)) : new Vector2(-Mathf.Sign(entry.x) * (halfWidth - 1f), 0f);
                    room.VictimPos = Child(go, "VictimPos", victimPos).transform;
                    break;
                case Kind.Boss:
                    room.isBossRoom = true;
                    room.BossPos = Child(go, "BossPos", new Vector2(0f, 4f)).transform;
                    var waypoints = Child(go, "Boss Waypoints", Vector2.zero);
                    room.Set("_bossWaypoints", new[]
                    {
                        ("Center", 0f, 0f), ("South West", -9f, -4.5f), ("North East", 9f, 4.5f), ("North West", -9f, 4.5f),
                        ("South East", 9f, -4.5f), ("West", -9f, 0f), ("East", 9f, 0f)
                    }.Select(w => Child(waypoints, w.Item1, new Vector2(w.Item2, w.Item3)).transform).ToList());
                    break;
                case Kind.Endless:
                    room.BossPos = Child(go, "BossPos", new Vector2(0f, 4f)).transform;
                    room.Set("_isEndlessRoom", true).Set("_endlessBossWaypoints", EndlessBossWaypoints(Child(go, "Boss Waypoints", Vector2.zero), Child));
                    break;
            }
            return room;
        }

        /// <summary>An Endless arena's boss waypoints, by the layout a boss asks for.</summary>
        static SerializableDictionary<RoomSegments.WaypointCategory, List<Transform>> EndlessBossWaypoints(GameObject parent,
            Func<GameObject, string, Vector2, Type[], GameObject> child)
        {
            var layouts = new (RoomSegments.WaypointCategory category, (string name, float x, float y)[] points)[]
            {
                (RoomSegments.WaypointCategory.AngleBracket, new[] { ("Top Left", -9f, 4.5f), ("Middle Left", -10f, 0f), ("Bottom Left", -9f, -4.5f), ("Top Right", 9f, 4.5f), ("Middle Right", 10f, 0f), ("Bottom Right", 9f, -4.5f) }),
                (RoomSegments.WaypointCategory.SideWalls, new[] { ("Left Wall", -10f, 0f), ("Right Wall", 10f, 0f) }),
                (RoomSegments.WaypointCategory.Triangle, new[] { ("Top", 0f, 5f), ("Bottom Left", -9f, -4.5f), ("Bottom Right", 9f, -4.5f) }),
                (RoomSegments.WaypointCategory.FourCorners, new[] { ("South West", -9f, -4.5f), ("North East", 9f, 4.5f), ("North West", -9f, 4.5f), ("South East", 9f, -4.5f) }),
                (RoomSegments.WaypointCategory.FourSides, new[] { ("North", 0f, 5f), ("South", 0f, -5f), ("West", -10f, 0f), ("East", 10f, 0f) })
            };
            var values = new List<List<Transform>>();
            foreach (var (category, points) in layouts)
            {
                var group = child(parent, category.ToString(), Vector2.zero, Type.EmptyTypes);
                values.Add(points.Select(p => child(group, p.name, new Vector2(p.x, p.y), Type.EmptyTypes).transform).ToList());
            }
            return new SerializableDictionary<RoomSegments.WaypointCategory, List<Transform>>()
                .Set("_keys", layouts.Select(l => l.category).ToList())
                .Set("_values", values);
        }

        /// <summary>A gate that closes a door: a trigger while the room is being entered (it walks the player in), then solid
        /// with its bars shown; opened ("IsDestroyed"), its bars go.</summary>
        static RoomGate Gate(string name)
        {
            var go = StandIn.Prefabs.Create(name, typeof(BoxCollider2D), typeof(PlatformEffector2D), typeof(Animator));
            go.layer = LayerMask.NameToLayer("Gate");
            var visuals = StandIn.Prefabs.Child(go, "Bars", typeof(SpriteRenderer));
            var bottomLeft = StandIn.Prefabs.Child(visuals, "Bars Bottom Left", typeof(SpriteRenderer));
            var topRight = StandIn.Prefabs.Child(visuals, "Bars Top Right", typeof(SpriteRenderer));
            var open = State("Open", 0.5f, enteredBy: new[] { "IsDestroyed" });
            open.clip.SetCurve("Bars", typeof(GameObject), "m_IsActive", AnimationCurve.Constant(0f, 0.5f, 0f));
            Animator(go, Controller(name, State("Closed", 1f, loop: true), open));
            return go.AddComponent<RoomGate>()
                .Set("_animator", go.GetComponent<Animator>())
                .Set("_boxCollider2D", go.GetComponent<BoxCollider2D>())
                .Set("_platformEffector2D", go.GetComponent<PlatformEffector2D>())
                .Set("_visualsGameObject", visuals)
                .Set("_botLeftLoopSpriteRenderer", bottomLeft.GetComponent<SpriteRenderer>())
                .Set("_topRightLoopSpriteRenderer", topRight.GetComponent<SpriteRenderer>());
        }

        /// <summary>The icon over a door (Resources "ConnectorIndicator"): what kind of room lies beyond, or the save or kill
        /// route out of the extraction room; shown once the room is cleared.</summary>
        static GameObject ConnectorIndicator()
        {
            var go = StandIn.Prefabs.Create("ConnectorIndicator");
            var visuals = StandIn.Prefabs.Child(go, "Visuals");
            var icon = StandIn.Prefabs.Child(visuals, "Icon", typeof(SpriteRenderer));
            var indicator = go.AddComponent<ConnectionVisualIndicator>();
            indicator.standardDoorIcon = Asset<Sprite>("Door Icon");
            indicator.saveRoutineIcon = Asset<Sprite>("Save Route Icon");
            indicator.killRoutineIcon = Asset<Sprite>("Kill Route Icon");
            indicator.familiarSummoningIcon = Asset<Sprite>("Familiar Summoning Icon");
            indicator.vaultOfValuablesIcon = Asset<Sprite>("Vault Of Valuables Icon");
            indicator.hallOfSurvivalIcon = Asset<Sprite>("Hall Of Survival Icon");
            indicator.eclipsedChamberIcon = Asset<Sprite>("Eclipsed Chamber Icon");
            indicator.hazardRoomIcon = Asset<Sprite>("Hazard Room Icon");
            indicator.spriteRenderer = icon.GetComponent<SpriteRenderer>();
            indicator.visualsRoot = visuals.transform;
            return go;
        }

        /// <summary>A stage's victim, registered under its VictimData's name: picked up once the extraction room is cleared,
        /// with the sounds of its save and its doom.</summary>
        static Victim VictimPrefab(string name)
        {
            var go = StandIn.Prefabs.Create(name, typeof(SpriteRenderer));
            var victim = go.AddComponent<Victim>().Set("_centerOffset", new Vector3(0f, 0.5f, 0f));
            StandIn.Assets.Register(name, go);
            return victim.Set("_victimData", Asset<VictimData>(name))
                .Set("_onExtractionSavedSfxClip", Asset<SFXClip>("VictimSaved"))
                .Set("_onExtractionKilledSfxClip", Asset<SFXClip>("VictimDoomed"));
        }

        /// <summary>The arrow at the screen's edge that points at the victim while it is off screen, with the victim's icon.</summary>
        static VictimEdgeTracker VictimArrow()
        {
            var go = StandIn.Prefabs.Create("Victim Arrow");
            var pointer = StandIn.Prefabs.Child(go, "Victim Arrow", typeof(SpriteRenderer));
            var icon = StandIn.Prefabs.Child(go, "Victim Icon", typeof(SpriteRenderer));
            var tracker = go.AddComponent<VictimEdgeTracker>();
            tracker.pointer = pointer.transform;
            tracker.spriteObj = icon;
            tracker.screenEdgeOffset = 1f;
            return tracker;
        }

        /// <summary>What the challenge rooms' modifiers and rewards (Assets/Data/ChallengeRooms) spawn, by the names they use.</summary>
        static void ChallengeRoomProps()
        {
            // The Eclipsed Chamber's darkness around the player, and the light it carries.
            var curtain = StandIn.Prefabs.Create("Eclipse Curtain");
            var darkness = StandIn.Prefabs.Child(curtain, "Darkness", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            darkness.color = new Color(0f, 0f, 0f, 0.9f);
            curtain.AddComponent<EclipseCurtain>().Set("_curtainRenderers", new List<SpriteRenderer> { darkness });
            StandIn.Assets.Register(curtain.name, curtain);
            StandIn.Assets.Register("Lantern Light", StandIn.Prefabs.Create("Lantern Light", typeof(SpriteRenderer)));

            // The toxic haze over a hazard room.
            var haze = StandIn.Prefabs.Create("Toxic Haze");
            var hazeSprite = StandIn.Prefabs.Child(haze, "Toxic Haze Cloud", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            hazeSprite.color = new Color(0.4f, 0.8f, 0.2f, 0.5f);
            var hazeParticles = StandIn.Prefabs.Child(haze, "Toxic Haze Particles", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            haze.AddComponent<ToxicHazeVisuals>()
                .Set("_hazeRenderers", new List<SpriteRenderer> { hazeSprite })
                .Set("_hazeParticleSystems", new List<ParticleSystem> { hazeParticles });
            StandIn.Assets.Register(haze.name, haze);

            // A poison pit: it hurts the player standing in it, every quarter of a second.
            var pit = StandIn.Prefabs.Create("Poison Pit", typeof(SpriteRenderer), typeof(CircleCollider2D));
            pit.GetComponent<CircleCollider2D>().isTrigger = true;
            pit.GetComponent<CircleCollider2D>().radius = 0.8f;
            pit.AddComponent<EnemyWeapon>().Set("_overrideDamage", 3f).Set("damageType", DamageType.Lasting);
            StandIn.Assets.Register(pit.name, pit);

            // The rolling fireball: it rolls across the room, bouncing off its edges, and burns the player it touches.
            var ball = StandIn.Prefabs.Create("Rolling Fireball", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SpriteRenderer));
            ball.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            ball.GetComponent<CircleCollider2D>().isTrigger = true;
            ball.GetComponent<CircleCollider2D>().radius = 0.6f;
            var fireball = ball.AddComponent<HazardRoom_RollingFireball>()
                .Set("_rigidbody2D", ball.GetComponent<Rigidbody2D>())
                .Set("_collider2D", ball.GetComponent<CircleCollider2D>())
                .Set("_damage", 10f);
            var roller = StandIn.Prefabs.Create("Rolling Fireball Hazard");
            roller.AddComponent<HazardRoom_RollingFireballManager>()
                .Set("_rollingProjectilePrefab", fireball)
                .Set("_startProjectileSpeed", 4f)
                .Set("_startVelocityAngleMin", 20f)
                .Set("_startVelocityAngleMax", 70f);
            StandIn.Assets.Register(roller.name, roller);

            // The off-screen shooters: a warning at the screen's edge, then a projectile across the screen.
            var bullet = StandIn.Prefabs.Create("Offscreen Projectile", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SpriteRenderer));
            bullet.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            bullet.GetComponent<CircleCollider2D>().isTrigger = true;
            bullet.GetComponent<CircleCollider2D>().radius = 0.3f;
            var bulletWeapon = bullet.AddComponent<BulletEnemyWeapon>().Set("_delayDespawnTime", 6f);
            bulletWeapon.MaxDistance = 40f;
            var pip = StandIn.Prefabs.Create("Offscreen Warning", typeof(RectTransform));
            var pipImage = StandIn.Prefabs.Child(pip, "Arrow", typeof(RectTransform), typeof(Image));
            var pipText = StandIn.Prefabs.Child(pip, "Warning", typeof(RectTransform), typeof(TMPro.TextMeshProUGUI));
            pipText.GetComponent<TMPro.TextMeshProUGUI>().text = "!";
            Animator(pip, Controller("Offscreen Warning", State("Warn", 1.5f, events: new[] { ("ShootOffscreenProjectile", 1f), ("OnAnimationFinished", 1.5f) })));
            var warning = pip.AddComponent<HazardRoom_OffscreenProjectileWarningPip>()
                .Set("<RectTransform>k__BackingField", pip.GetComponent<RectTransform>())
                .Set("<ImageRectTransform>k__BackingField", pipImage.GetComponent<RectTransform>());
            var shooter = StandIn.Prefabs.Create("Offscreen Shooter");
            shooter.AddComponent<HazardRoom_OffscreenProjectileShooter>()
                .Set("_bulletPrefab", bulletWeapon)
                .Set("_damage", 10f)
                .Set("_speed", 8f)
                .Set("_warningPipPrefab", warning);
            StandIn.Assets.Register(shooter.name, shooter);
            StandIn.Assets.Register("Offscreen Warnings", StandIn.Prefabs.Create("Offscreen Warnings", typeof(RectTransform)));

            // The rewards' effects: the completion burst over the screen, and the money-bag buff's sparkles until the next clear.
            foreach (string vfx in new[] { "Challenge Complete Vfx", "Money Bag Buff" })
                StandIn.Assets.Register(vfx, StandIn.Prefabs.Create(vfx, typeof(ParticleSystem), typeof(DelayedDestroy)));
        }
    }
}
