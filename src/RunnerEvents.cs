/// <summary>The runner's Animator entered a state (hash of its name).</summary>
public class PlayerStateChange : BelderaEvent<PlayerStateChange>
{
    public int hash;
}

/// <summary>The runner's Animator started a transition into a state (hash of its name).</summary>
public class PlayerStartTransition : BelderaEvent<PlayerStartTransition>
{
    public int hash;
}

/// <summary>The gesture control has a new gesture for the runner.</summary>
public class Newgesture : BelderaEvent<Newgesture>
{
    public int gesture;
    public Newgesture() { }
    public Newgesture(int gesture) { this.gesture = gesture; }
}

/// <summary>The runner performed the gesture it was sent.</summary>
public class GestureUsed : BelderaEvent<GestureUsed> { }

/// <summary>The runner dropped the gesture it was sent.</summary>
public class GestureCanceled : BelderaEvent<GestureCanceled> { }

/// <summary>A MatchTarget of the runner finished.</summary>
public class MatchEnd : BelderaEvent<MatchEnd> { }

/// <summary>The terrain predicted around the runner changed.</summary>
public class TerrainChanged : BelderaEvent<TerrainChanged> { }

/// <summary>The runner moved to another step or floor.</summary>
public class PlayerPosChanged : BelderaEvent<PlayerPosChanged> { }
