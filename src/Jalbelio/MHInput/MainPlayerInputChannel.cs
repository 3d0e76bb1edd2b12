/*
 * Defines the input messages of the main player input channel as GameEvent subclasses, with every
 * nested kind deriving from MainPlayerInputChannel itself. Submit is a Button whose action name is
 * fixed to "Submit", and Cancel carries no data.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Jalbelio.Events;

namespace Jalbelio.MHInput {

	public class MainPlayerInputChannel : GameEvent
	{
		public class Button : MainPlayerInputChannel
		{
			public ButtonState buttonState;
			public string actionName;


			/// <summary>
			/// The key code is stored as actionName.
			/// </summary>
			public Button( string keyCode, ButtonState buttonState ) {
				this.buttonState = buttonState;
				this.actionName = keyCode;
			}
		}

		public class Drag : MainPlayerInputChannel
		{
			// Local coordinates
			public Vector2 direction;
			public Vector2 normalizedDirection;

			/// <summary>
			/// This form leaves normalizedDirection at Vector2's default of zero.
			/// </summary>
			public Drag( Vector2 direction ) {
				this.direction = direction;
			}
			public Drag( Vector2 direction, Vector2 normalizedDirection ) {
				this.direction = direction;
				this.normalizedDirection = normalizedDirection;
			}
		}
    public class Move : MainPlayerInputChannel
    {
      public MoveDirection direction;

      public Move( MoveDirection direction )
      {
        this.direction = direction;
      }
    }
    public class Submit : MainPlayerInputChannel.Button
    {
      public Submit( ButtonState buttonState ) : base( "Submit", buttonState ) {}
    }
    public class Cancel : MainPlayerInputChannel
    {}

		public class Swipe : MainPlayerInputChannel
		{
			public MoveDirection direction;

			public Swipe( MoveDirection direction )
			{
				this.direction = direction;
			}
		}

	}
}
