using serekRafek;
using UnityEngine;

new GameObject("BepInEx").AddComponent<Plugin>();
