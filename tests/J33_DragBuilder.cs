using System.Collections.Generic;
using Evlemex.OccupyMars.DragBuilder;
using UltimateSurvival.Building;
using UnityEngine;
using Xunit;

/// <summary>J33: the drag builder. A carried part that touches a free socket of the frame (DragBuilderPart.OnTriggerEnterWrap,
/// the trigger the engine reports) snaps in on the player's interact (onSnap, hooked on InteractOnce by the contact): progress 1/2, then 2/2, and the frame reports
/// OnDragBuilderFinish. A part the socket has no offset for is refused.</summary>
public class J33_DragBuilder : EngineTest
{
    [Fact]
    public void PartsSnappedIntoTheFrameAssembleIt()
    {
        var scene = GameScene.Build();
        foreach (var item in new[] { "Frame", "Leg", "Wheel" }) scene.AddItem(item, 30 + item.Length);
        var leg1 = Part("Leg", new Vector3(5, 0, 0));
        var leg2 = Part("Leg", new Vector3(6, 0, 0));
        var wheel = Part("Wheel", new Vector3(7, 0, 0));

        // The frame: two sockets that each take a leg, one unit to either side.
        var go = new GameObject("Frame");
        go.AddComponent<Rigidbody>();
        var sockets = new List<DragBuilderSocket>();
        for (int i = 0; i < 2; i++)
        {
            var s = BuildingPieces.Child(go, "Socket" + i);
            s.transform.localPosition = new Vector3(i * 2 - 1, 0, 0);
            s.AddComponent<BoxCollider>().isTrigger = true;
            var socket = s.AddComponent<Socket>();
            socket.PieceOffsets.Add(new Socket.PieceOffset(leg1.GetComponent<BuildingPiece>(), new Vector3(0, 0.5f, 0), Vector3.zero));
            var entry = new DragBuilderSocket();
            Set(entry, "socket", socket);
            Set(entry, "enableOnPlace", new int[0]);
            Set(entry, "outlineColliderOnSnap", new GameObject[0]);
            sockets.Add(entry);
        }
        go.SetActive(false);
        var frame = go.AddComponent<DragBuilder>();
        Set(frame, "m_DefaultItem", "Frame");
        Set(frame, "sockets", sockets.ToArray());
        frame.mainCollider = BuildingPieces.Child(go, "Collider");
        GameScene.Deserialized(go);
        go.SetActive(true);
        var finished = new List<string>();
        scene.GameEvents.OnDragBuilderFinish += finished.Add;
        Frames(2);

        // The wheel has no place on the frame: touching a socket and interacting does nothing.
        Snap(scene, wheel, sockets[0].Socket);
        Assert.Equal(0, frame.progress);
        Assert.Null(wheel.socket);

        Snap(scene, leg1, sockets[0].Socket);
        Assert.Equal(1, frame.progress);
        Assert.Same(sockets[0].Socket, leg1.socket);
        Assert.Same(go.transform, leg1.transform.parent);
        Assert.Equal(sockets[0].Socket.transform.position + new Vector3(0, 0.5f, 0), leg1.transform.position);
        Assert.Empty(finished);

        Snap(scene, leg2, sockets[0].Socket); // taken: the first socket refuses a second leg
        Assert.Equal(1, frame.progress);
        Snap(scene, leg2, sockets[1].Socket);
        Assert.Equal(2, frame.progress);
        Assert.Equal(new[] { "Frame" }, finished);
    }

    /// <summary>A loose part lying in the world.</summary>
    internal static DragBuilderPart Part(string name, Vector3 at)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = at;
        go.AddComponent<Rigidbody>();
        go.AddComponent<BoxCollider>();
        go.AddComponent<BuildingPiece>().m_PieceName = name;
        var part = go.AddComponent<DragBuilderPart>();
        Set(part, "m_DefaultItem", name);
        GameScene.Deserialized(go);
        go.SetActive(true);
        return part;
    }

    /// <summary>The player carries the part against the socket (the trigger contact) and presses interact.</summary>
    internal static void Snap(GameScene scene, DragBuilderPart part, Socket socket)
    {
        scene.Player.SelectedDragableObject.Set(part);
        part.OnTriggerEnterWrap(socket.GetComponent<Collider>());
        part.onSnap(); // interact: the handler the contact hooked on InteractOnce (the look ray that lets it fire needs a physics hit)
        Frames(1);
        scene.Player.SelectedDragableObject.Set(null);
    }
}
