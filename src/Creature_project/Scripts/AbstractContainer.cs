/*
 * Keeps the Movable children of one container in content, sorted left to right by x, and scrolls
 * them. moveContent shifts every piece left and raises outOfScreenEvent when a piece has passed
 * -CAMERA_W. placeBehindLast and pushLastAtTheBeginning move a piece flush against the current
 * rightmost or leftmost piece, then reset it and enable its colliders again. reloadComponents
 * rebuilds content from the active children; Awake calls it first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractContainer : MonoBehaviour
{
    public event Action<AbstractContainer> outOfScreenEvent;

    /// <summary>
    /// placeBehindLast and pushLastAtTheBeginning measure against the first and last entries, so
    /// this order must hold.
    /// </summary>
    [HideInInspector] public List<Movable> content = new List<Movable>(); //Ordered from left to right

    protected virtual void Awake()
    {
        reloadComponents();
    }

    public static bool isOutOfScreen(Movable movable)
    {
        // A piece counts as out only once its right edge is a full camera width left of the
        // origin.
        return movable.getRightBoundPosition() < -MainController.CAMERA_W;
    }

    /// <summary>
    ///     Moves the content left by delta and tells the listeners when a piece left the screen
    /// </summary>
    public void moveContent(float delta)
    {
        rewindMoveContent(delta);

        for (int i = 0; i < content.Count; i++)
        {
            if (isOutOfScreen(content[i]))
            {
                // Raised at most once per call, even if several pieces are out; any others are
                // reported on later calls.
                outOfScreenEvent?.Invoke(this);
                return;
            }
        }
    }

    /// <summary>
    /// Moves the pieces without the out-of-screen check; a negative delta moves them right.
    /// </summary>
    public void rewindMoveContent(float delta)
    {
        for (int i = 0; i < content.Count; i++)
        {
            content[i].transform.localPosition -= new Vector3(delta, 0, 0);
        }
    }

    public void pushLastAtTheBeginning()
    {
        Movable last = content[content.Count - 1];
        content.RemoveAt(content.Count - 1);
        // Right edge meets the leftmost left edge: leftmost left at 0 and last right edge at 20
        // shift the piece by -20.
        shift(last, content[0].getLeftBoundPosition() - last.getRightBoundPosition());
        content.Insert(0, last);
        comeBack(last);
    }

    public void placeBehindLast(Movable movable)
    {
        // Removing the piece first means it is measured against the new last piece, even when it
        // was the last piece itself.
        content.Remove(movable);
        shift(movable, content[content.Count - 1].getRightBoundPosition() - movable.getLeftBoundPosition());
        content.Add(movable);
        comeBack(movable);
    }

    public void removePiece(Movable movable)
    {
        content.Remove(movable);
        movable.gameObject.SetActive(false);
        Destroy(movable.gameObject);
    }

    public void destroyAllChildObjects()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject child = transform.GetChild(i).gameObject;
            child.SetActive(false); //Destroy waits for the end of the frame, reloadComponents skips it meanwhile
            Destroy(child);
        }
        content.Clear();
    }

    public void reloadComponents()
    {
        content.Clear();

        foreach (Transform child in transform)
        {
            Movable movable = child.GetComponent<Movable>();

            if (movable != null && child.gameObject.activeSelf)
            {
                content.Add(movable);
            }
        }

        // Sorting by world x keeps content ordered left to right whatever the sibling order is.
        content.Sort((a, b) => a.transform.position.x.CompareTo(b.transform.position.x));
    }

    private static void shift(Movable movable, float deltaX)
    {
        movable.transform.localPosition += new Vector3(deltaX, 0, 0);
    }

    private void comeBack(Movable movable)
    {
        movable.resetToDefaultState(this);
        movable.enableColliders();
    }
}
