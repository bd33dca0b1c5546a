/*
 * Declares the player's six input actions and their default bindings: the left mouse button
 * attacks, E interacts, space dodges, M and F drive DisableMouse and FPSToggle, and Move reads W,
 * A, S and D.
 */
using UnityEngine.InputSystem;

// The class that Unity generates from the game's input actions asset, written by hand in its plainest form.
public class InputSystem_Actions
{
    public readonly PlayerActions Player = new PlayerActions();

    public class PlayerActions
    {
        public readonly InputAction Move = new InputAction("Move", InputActionType.Value);
        public readonly InputAction Attack = new InputAction("Attack", InputActionType.Button, "<Mouse>/leftButton");
        public readonly InputAction Interact = new InputAction("Interact", InputActionType.Button, "<Keyboard>/e");
        public readonly InputAction Dodge = new InputAction("Dodge", InputActionType.Button, "<Keyboard>/space");
        public readonly InputAction DisableMouse = new InputAction("DisableMouse", InputActionType.Button, "<Keyboard>/m");
        public readonly InputAction FPSToggle = new InputAction("FPSToggle", InputActionType.Button, "<Keyboard>/f");

        public PlayerActions()
        {
            // Move has no binding of its own. This composite turns W, S, A and D into up, down,
            // left and right of one 2D value, so held keys combine into a diagonal.
            Move.AddCompositeBinding("2DVector")
                .With("Up", "<Keyboard>/w")
                .With("Down", "<Keyboard>/s")
                .With("Left", "<Keyboard>/a")
                .With("Right", "<Keyboard>/d");
        }
    }
}
