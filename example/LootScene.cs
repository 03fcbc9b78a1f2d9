using UnityEngine;

/// <summary>The loot part of the match scene: the arena (its middle at the origin), where pickups register.
/// PrefabFactory, PickupPool and ObjectPoolManager need no scene object.</summary>
public static class LootScene
{
	public static void Add(Transform root) => Scene.Node("Arena", root, typeof(Arena));
}
