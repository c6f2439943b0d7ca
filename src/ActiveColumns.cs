/*
 * Tracks, for each column of the level's circle, which part handlers were added there and which
 * came to rest, in one lazily built singleton sized by Level.Instance.circleSteps. add puts a
 * handler into every column its span covers. canPlace, isActive, get and numOfFallingNeigbours
 * read the fronts of those queues. passToStay and setStay later dequeue the handler and raise each
 * column's stayTerrain to at least its terrainAfter. destroy removes it only where it is at the
 * front, then deletes the handlers queued right behind it. Every public method except get calls
 * init first, so get relies on an earlier call having built the arrays.
 */
using System.Collections.Generic;

/// <summary>
/// Stack that keeps its own count and a cached top, and drops entries whose part is null as it
/// pops. Push, Pop and Peek hide the Stack members rather than override them, so they take effect
/// only when called through a ColumnStack reference.
/// </summary>
public class ColumnStack : Stack<PartHandler> {
    /// <summary>
    /// Mirrors the number of stored entries; Pop clamps it at zero.
    /// </summary>
    int count = 0;
    PartHandler peekCache = null;

    /// <summary>
    /// The new entry becomes the cached top even if its part is already null.
    /// </summary>
    public void Push(PartHandler handler) {
        count++;
        peekCache = handler;
        base.Push(handler);
    }

    /// <summary>
    /// Pops the top and returns it if its part is still set; otherwise it keeps popping and returns
    /// null once the stack is emptied. After each pop, null-part entries at the new top are
    /// discarded as well.
    /// </summary>
    public new PartHandler Pop() {
        while (true){
            PartHandler result = base.Pop();
            count--;
            if (count < 0)
                count = 0;
            peekCache = (count == 0) ? null : base.Peek();

            // Example: stack top-down A, B (part null), C: popping A leaves B on top, so B is
            // popped here and C becomes the cached top.
            while (peekCache != null && peekCache.part == null) {
                base.Pop();
                peekCache = (--count == 0) ? null : base.Peek();
            }

            if (result.part != null)
                return result;

            if (count == 0)
                return null;
        }
    }

    /// <summary>
    /// Unlike Stack.Peek, this returns null on an empty stack instead of throwing. A top whose part
    /// became null after the last Push or Pop is still returned.
    /// </summary>
    public new PartHandler Peek() {
        return peekCache;
    }
}

/// <summary>
/// Queue counterpart of ColumnStack, with the same count and cached front, and null-part entries
/// skipped as items are dequeued.
/// </summary>
public class ColumnQueue : Queue<PartHandler> {
    int count = 0;
    PartHandler peekCache = null;

    public void Enqueue(PartHandler handler) {
        // Only the first item into an empty queue becomes the cached front; later ones wait behind
        // it.
        if (count == 0)
            peekCache = handler;
        count++;
        base.Enqueue(handler);
    }

    /// <summary>
    /// Removes the front and returns it if its part is set, else keeps dequeuing, returning null
    /// once the queue empties. Example: A, B (part null), C returns A and leaves C at the front.
    /// </summary>
    public new PartHandler Dequeue() {
        while (true) {
            count--;
            if (count < 0)
                count = 0;
            PartHandler result = base.Dequeue();
            peekCache = (count == 0) ? null : base.Peek();
            while (peekCache != null && peekCache.part == null) {
                base.Dequeue();
                peekCache = (--count == 0) ? null : base.Peek();
            }
            if (result.part != null)
                return result;
            if (count == 0)
                return null;
        }
    }

    /// <summary>
    /// Null when empty, so callers use it as a presence test.
    /// </summary>
    public new PartHandler Peek() {
        return peekCache;
    }
}

public class ActiveColumns {
    /// <summary>
    /// One queue per column in order of add; its front is what canPlace, get and
    /// numOfFallingNeigbours test.
    /// </summary>
    public ColumnQueue[] activeFallings = null;
    /// <summary>
    /// Holds the same entries as activeFallings, but only setStay and destroy remove from it, and
    /// setStay raises stayTerrain only for columns where the handler is still here.
    /// </summary>
    public ColumnQueue[] strictActiveFallings = null;
    /// <summary>
    /// Handlers pushed by passToStay; destroy pops only a matching top.
    /// </summary>
    public ColumnStack[] lastStayHandlers;
    /// <summary>
    /// Handlers pushed by add; only destroy pops them.
    /// </summary>
    public ColumnStack[] lastActiveHandlers;
    bool inited = false;

    private ActiveColumns() {
    }

    static ActiveColumns _instance;

    /// <summary>
    /// Creates the single instance on first call; the constructor is private.
    /// </summary>
    public static ActiveColumns getInstance() {
        if (_instance == null)
            _instance = new ActiveColumns();
        return _instance;
    }

    /// <summary>
    /// Replaces every column's containers, dropping all tracked parts; the arrays are built again
    /// when the level's circleSteps differs from their size.
    /// </summary>
    public void reset() {
        // init runs first so the arrays match circleSteps before the loop indexes them.
        init();
        for (int i = 0; i < Level.Instance.circleSteps; i++) {
            activeFallings[i] = new ColumnQueue();
            strictActiveFallings[i] = new ColumnQueue();
            lastStayHandlers[i] = new ColumnStack();
            lastActiveHandlers[i] = new ColumnStack();
        }
    }

    void init() {
        if (!inited || activeFallings.Length != Level.Instance.circleSteps) {
            // Arrays are sized from circleSteps on first use, and again when a later level has a
            // different count.
            activeFallings = new ColumnQueue[Level.Instance.circleSteps];
            strictActiveFallings = new ColumnQueue[Level.Instance.circleSteps];
            lastStayHandlers = new ColumnStack[Level.Instance.circleSteps];
            lastActiveHandlers = new ColumnStack[Level.Instance.circleSteps];
            for (int i = 0; i < Level.Instance.circleSteps; i++) {
                activeFallings[i] = new ColumnQueue();
                strictActiveFallings[i] = new ColumnQueue();
                lastStayHandlers[i] = new ColumnStack();
                lastActiveHandlers[i] = new ColumnStack();
            }
            inited = true;
        }
    }

    public bool isActive(int step) {
        init();
        // Uses the base Count, so entries with a null part that were not yet skipped still count
        // as active.
        return !(activeFallings[step] == null || activeFallings[step].Count == 0);
    }

    public PartHandler get(int step) {
        // Returns the column's front handler, or null for an empty column.
        if (activeFallings[step] == null)
            return null;
        return activeFallings[step].Peek();
    }

    public void add(PartHandler handler, int position, int length) {
        init();
        for (int i = 0; i < length; i++) {
            // Each of the length consecutive steps from position gets the same handler in all
            // three containers; the result of Beldera.CaMath.mod is used directly as the array
            // index.
            int column = Beldera.CaMath.mod(position + i, Level.Instance.circleSteps);
            activeFallings[column].Enqueue(handler);
            strictActiveFallings[column].Enqueue(handler);
            lastActiveHandlers[column].Push(handler);
        }
    }

    /// <summary>
    /// True only if no column in the span has a front entry; a length of zero or less gives true.
    /// </summary>
    public bool canPlace(int position, int length) {
        init();
        for (int i = 0; i < length; i++) {
            int column = Beldera.CaMath.mod(position + i, Level.Instance.circleSteps);
            if (activeFallings[column].Peek() != null)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Returns how many of the two neighbouring columns (before and after the span) hold a falling part.
    /// </summary>
    public int numOfFallingNeigbours(int position, int length) {
        int result = 0;
        init();
        // Only the column directly before position and the one directly after the span are
        // checked, so the result is 0, 1 or 2.
        if (activeFallings[CollisionResolver.normalizeStep(position - 1)].Peek() != null)
            result++;
        if (activeFallings[CollisionResolver.normalizeStep(position + length)].Peek() != null)
            result++;
        return result;
    }

    public void passToStay(PartHandler handler) {
        init();
        for (int i = 0; i < activeFallings.Length; i++) {
            if (activeFallings[i] != null && (activeFallings[i].Peek() == handler || activeFallings[i].Contains(handler))) {
                PartHandler removed = null;
                // Dequeues until the handler itself comes out, so any handlers ahead of it in this
                // column leave activeFallings too, while strictActiveFallings and
                // lastActiveHandlers keep them.
                while (removed != handler && activeFallings[i].Contains(handler)) {
                    removed = activeFallings[i].Dequeue();
                }
                // Stay height only rises: with stayTerrain 3 and terrainAfter 2 it stays 3, and
                // with terrainAfter 5 it becomes 5.
                handler.terrainGenerator.stayTerrain[i] = UnityEngine.Mathf.Max(handler.terrainAfter[i], handler.terrainGenerator.stayTerrain[i]);
                // Called for each column the handler occupied, after that column's stayTerrain
                // changed.
                handler.terrainGenerator.updateMaxFloor();
                if (lastStayHandlers[i] == null) {
                    lastStayHandlers[i] = new ColumnStack();
                }
                lastStayHandlers[i].Push(handler);
            }
        }
    }

    public void setStay(PartHandler handler) {
        init();
        // The event fires before any column changes, even when the handler is in no column.
        LevelOperations.Instance.call<PartFalled>(PartFalled.Default);
        for (int i = 0; i < activeFallings.Length; i++) {
            if (strictActiveFallings[i] != null && (strictActiveFallings[i].Peek() == handler || strictActiveFallings[i].Contains(handler))) {
                PartHandler removed = null;
                // Clears the handler and anything ahead of it from the strict queue and raises
                // stayTerrain as passToStay does, but without updateMaxFloor or a lastStayHandlers
                // entry.
                while (removed != handler && strictActiveFallings[i].Contains(handler)) {
                    removed = strictActiveFallings[i].Dequeue();
                }
                handler.terrainGenerator.stayTerrain[i] = UnityEngine.Mathf.Max(handler.terrainAfter[i], handler.terrainGenerator.stayTerrain[i]);
            }
            if (activeFallings[i] != null && (activeFallings[i].Peek() == handler || activeFallings[i].Contains(handler))) {
                PartHandler removed = null;
                // Same removal from activeFallings, without any terrain change.
                while (removed != handler && activeFallings[i].Contains(handler)) {
                    removed = activeFallings[i].Dequeue();
                }
            }
        }
    }

    public void destroy(PartHandler handler) {
        init();
        // Collects the new front of each queue the handler leaves; the set lists a handler that
        // spans several columns only once.
        HashSet<PartHandler> next = new HashSet<PartHandler>();
        for (int i = 0; i < activeFallings.Length; i++) {
            // Only a handler at the front of a queue or the top of a stack is removed; one further
            // back stays where it is.
            if (strictActiveFallings[i] != null && strictActiveFallings[i].Peek() == handler) {
                strictActiveFallings[i].Dequeue();
                if(strictActiveFallings[i].Count > 0)
                    next.Add(strictActiveFallings[i].Peek());
            }
            if (activeFallings[i] != null && activeFallings[i].Peek() == handler) {
                activeFallings[i].Dequeue();
                if(activeFallings[i].Count > 0)
                    next.Add(activeFallings[i].Peek());
            }
            if (lastStayHandlers[i] != null && lastStayHandlers[i].Peek() == handler)
                lastStayHandlers[i].Pop();
            if (lastActiveHandlers[i] != null && lastActiveHandlers[i].Peek() == handler)
                lastActiveHandlers[i].Pop();
        }
        // Deletion waits until every column is processed, so each next handler gets one delete
        // call.
        foreach (var item in next) {
            item.delete();
        }
    }
}
