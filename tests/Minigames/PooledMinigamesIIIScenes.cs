// The host's part for the pooled minigames III (MMM, MT, PEN, PM, RUN, SAV, SH): the objects that each
// game's scene holds, with the inspector fields, children, pools and prefabs that its classes read.
// Art is left blank.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Tests
{
    static class PooledScenes
    {
        public static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            var child = new GameObject(name, components);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>A prefab: an inactive object at the scene's top that the game only copies.</summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            foreach (var type in components) go.AddComponent(type);
            return go;
        }

        public static ObjectsPool Pool(GameObject parent, string name, GameObject source, int size = 10)
        {
            var pool = Child(parent, name).AddComponent<ObjectsPool>();
            pool.sourceObject = source;
            pool.singlePoolSize = size;
            return pool;
        }

        /// <summary>The scene's camera, tagged MainCamera, seeing orthographicSize world units above and below its centre.</summary>
        public static Camera MainCamera(float size)
        {
            var go = new GameObject("Main Camera");
            go.tag = "MainCamera";
            go.transform.position = new Vector3(0, 0, -10);
            var camera = go.AddComponent<Camera>();
            camera.orthographicSize = size;
            return camera;
        }

        /// <summary>MMM: the road's obstacle spawner with its six pools of obstacles (tagged Deadly), the
        /// sand at its sides, the scrolling background, the finger and its input, and the controller.</summary>
        public static MMM_GameController MMM(GameObject elements)
        {
            MainCamera(960);
            var finger = Child(elements, "finger", typeof(CircleCollider2D), typeof(MMM_Finger));
            var scroller = Child(elements, "bgSprite", typeof(SpriteRenderer)).AddComponent<SpriteScroller>();

            var spawner = Child(elements, "spawner").AddComponent<MMM_ObstacleSpawner>();
            spawner.finger = finger;
            spawner.currentObstacles = new List<GameObject>();
            var obstacle = Prefab("obstacle", typeof(CircleCollider2D), typeof(MMM_Obstacle));
            obstacle.tag = "Deadly";
            var at = spawner.gameObject;
            spawner.circlePool = Pool(at, "circles", obstacle);
            spawner.squarePool = Pool(at, "squares", obstacle);
            spawner.trianglePool = Pool(at, "triangles", obstacle);
            spawner.shortPool = Pool(at, "shorts", obstacle);
            spawner.longPool = Pool(at, "longs", obstacle);
            spawner.emptyTargetsPool = Pool(at, "targets", obstacle);

            var bg = Child(elements, "background").AddComponent<MMM_Background>();
            bg.currentSand = new List<GameObject>();
            var sand = Prefab("sand", typeof(SpriteRenderer));
            bg.bigSandPool = Pool(bg.gameObject, "bigSand", sand);
            bg.smallSandPool = Pool(bg.gameObject, "smallSand", sand);

            var input = Child(elements, "input").AddComponent<MMM_Input>();
            input.finger = finger;
            input.bg = scroller;

            var controller = Child(elements, "controller").AddComponent<MMM_GameController>();
            controller.spawner = spawner;
            controller.finger = finger.GetComponent<MMM_Finger>();
            controller.bg = bg;
            controller.bgSprite = scroller;
            return controller;
        }
    }
}
