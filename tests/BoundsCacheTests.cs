/*
 * Checks that the cache answers a collider's lookup with the bounds of the renderer on the same
 * object, keeps that first answer for each collider until Clear, and reports false when the
 * collider's object has no renderer.
 */
using IxdaRen.SwiftShadows;
using UnityEngine;
using Xunit;

public class BoundsCacheTests
{
    [Fact]
    public void BoundsAreCachedUntilCleared()
    {
        var cache = new ColliderToRendererBoundsCache();
        var box = new GameObject("box");
        Collider collider = box.AddComponent<Collider>();
        Renderer renderer = box.AddComponent<Renderer>();
        var first = new Bounds(new Vector3(0, 0, 0), new Vector3(1, 1, 1));
        var second = new Bounds(new Vector3(2, 0, 0), new Vector3(3, 3, 3));
        renderer.bounds = first;

        // The first lookup reads the renderer and stores its bounds for this collider.
        Assert.True(cache.GetRendererBoundsFromCollider(collider, out Bounds bounds));
        Assert.Equal(first, bounds);

        renderer.bounds = second;
        // The renderer now reports the second bounds, yet the stored first bounds come back, so a
        // cached collider never rereads its renderer.
        cache.GetRendererBoundsFromCollider(collider, out bounds);
        Assert.Equal(first, bounds);

        // Clear drops the stored entries, so the next lookup reads the renderer again and gets the
        // second bounds.
        cache.Clear();
        cache.GetRendererBoundsFromCollider(collider, out bounds);
        Assert.Equal(second, bounds);
    }

    [Fact]
    public void CollidersAreToldApartAndOneWithoutARendererHasNoBounds()
    {
        var cache = new ColliderToRendererBoundsCache();
        var box = new GameObject("box");
        box.AddComponent<Renderer>().bounds = new Bounds(new Vector3(1, 1, 1), new Vector3(1, 1, 1));
        // Caching a collider that has a renderer first shows that the ghost's lookup is not
        // answered from another collider's entry.
        cache.GetRendererBoundsFromCollider(box.AddComponent<Collider>(), out _);

        Assert.False(cache.GetRendererBoundsFromCollider(new GameObject("ghost").AddComponent<Collider>(), out _));
    }
}
