/*
 * Extends PointerInputModule with two modes. Mouse mode runs pointer press, hover, drag and scroll
 * handling. Buttons mode drives UI navigation from a movement vector and a submit flag that other
 * code pushes in through SetMovementVector and SetSubmitButtonPressed, rather than from input axes
 * read here. UpdateModule records the mouse position each frame, and ShouldActivateModule compares
 * it with the previous one, together with the pushed movement and submit state, to decide whether
 * the module wakes up. SelectedGameObjectChangedDelegate is raised when the module activates and
 * after each move event it sends, so listeners can follow the selection.
 */
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace UnityEngine.EventSystems
{
    [AddComponentMenu("Event/Standalone Input Module")]
    public class InputModule : PointerInputModule
    {
        public enum InputMode
        {
            Mouse,
            Buttons
        }

		/// <summary>
		/// Raised with the selected object after activation and after every move event sent, even
		/// when the move left the selection unchanged.
		/// </summary>
		public Action<GameObject> SelectedGameObjectChangedDelegate;

        private float m_PrevActionTime;
        private Vector2 m_LastMoveVector;
        private int m_ConsecutiveMoveCount = 0;
        private Vector2 m_LastMousePosition;
        private Vector2 m_MousePosition;

		/// <summary>
		/// Navigation input for Buttons mode; it keeps its last value until SetMovementVector is
		/// called again, and only a zero vector stops moves from repeating.
		/// </summary>
		public Vector2 movement{ get; private set; }

		public void SetMovementVector(Vector2 movement)
		{
			this.movement = movement;
		}

		/// <summary>
		/// A held state, not a single press: while it is true, Process sends submit on every call
		/// in which neither the update event nor the move event was used.
		/// </summary>
		public bool submitButtonPressed { get; private set; }

		public void SetSubmitButtonPressed(bool submitButtonPressed)
		{
			this.submitButtonPressed = submitButtonPressed;
		}

		private InputMode _inputMode;
		/// <summary>
		/// Chooses which branch Process takes; the setter only stores the value and logs it.
		/// </summary>
		public InputMode inputMode 
		{
			get
			{
				return this._inputMode;
			}
			set
			{
				this._inputMode = value;
				if(inputMode == InputMode.Mouse)
				{
					Debug.Log("Input set as mouse");
				}else
				{
					Debug.Log("Input set as buttons");
				}
			}
		}

        [SerializeField]
        [FormerlySerializedAs("m_AllowActivationOnMobileDevice")]
        private bool m_ForceModuleActive;

        [Obsolete("allowActivationOnMobileDevice has been deprecated. Use forceModuleActive instead (UnityUpgradable) -> forceModuleActive")]
        public bool allowActivationOnMobileDevice
        {
            get { return m_ForceModuleActive; }
            set { m_ForceModuleActive = value; }
        }

        public bool forceModuleActive
        {
            get { return m_ForceModuleActive; }
            set { m_ForceModuleActive = value; }
        }

        /// <summary>
        /// Move events per second once a held direction is repeating; its inverse is the minimum
        /// gap between moves, 0.1 s at the default of 10.
        /// </summary>
        [SerializeField]
        private float m_InputActionsPerSecond = 10;
        public float inputActionsPerSecond
        {
            get { return m_InputActionsPerSecond; }
            set { m_InputActionsPerSecond = value; }
        }

        /// <summary>
        /// Wait in seconds after the first move before a held direction starts repeating.
        /// </summary>
        [SerializeField]
        private float m_RepeatDelay = 0.5f;

        public float repeatDelay
        {
            get { return m_RepeatDelay; }
            set { m_RepeatDelay = value; }
        }

        protected InputModule()
        {
        }

		public void Clear()
		{
			base.ClearSelection();
		}

        /// <summary>
        /// Shifts the current mouse position into m_LastMousePosition each frame so that
        /// ShouldActivateModule can detect motion.
        /// </summary>
        public override void UpdateModule()
        {
            m_LastMousePosition = m_MousePosition;
            m_MousePosition = Input.mousePosition;
        }

        public override bool IsModuleSupported()
        {
            // Check for mouse presence instead of whether touch is supported,
            // as you can connect mouse to a tablet and in that case we'd want
            // to use StandaloneInputModule for non-touch input events.
            return m_ForceModuleActive || Input.mousePresent;
        }

        /// <summary>
        /// Activates when the base class allows it and any of these holds: forced activation,
        /// submit held, non-zero pushed movement, mouse moved since the last UpdateModule, or left
        /// button pressed this frame.
        /// </summary>
        public override bool ShouldActivateModule()
        {
            if (!base.ShouldActivateModule())
                return false;

            var shouldActivate = m_ForceModuleActive;
            shouldActivate |= submitButtonPressed;
            shouldActivate |= (movement.sqrMagnitude > 0.0f);
            shouldActivate |= ((m_MousePosition - m_LastMousePosition).sqrMagnitude > 0.0f);
            shouldActivate |= Input.GetMouseButtonDown(0);
            return shouldActivate;
        }

        public override void ActivateModule()
        {
            base.ActivateModule();
            // Syncing both positions keeps an old delta from counting as mouse motion right after
            // activation.
            m_MousePosition = Input.mousePosition;
            m_LastMousePosition = Input.mousePosition;

            // Keeps the existing selection, falling back to the event system's first selected
            // object.
            var toSelect = eventSystem.currentSelectedGameObject;
            if (toSelect == null)
                toSelect = eventSystem.firstSelectedGameObject;

            eventSystem.SetSelectedGameObject(toSelect, GetBaseEventData());
			if(SelectedGameObjectChangedDelegate != null)
			{
				SelectedGameObjectChangedDelegate(toSelect);
			}
        }

        public override void DeactivateModule()
        {
            base.DeactivateModule();
            ClearSelection();
        }

        /// <summary>
        /// In Buttons mode the selected object gets an update event first. Move and then submit are
        /// tried only while navigation events are enabled and nothing earlier used the event.
        /// </summary>
        public override void Process()
        {
			if(inputMode == InputMode.Buttons) 
			{
				bool usedEvent = SendUpdateEventToSelectedObject();

				if (eventSystem.sendNavigationEvents)
				{
					if (!usedEvent)
						usedEvent |= SendMoveEventToSelectedObject();

					if (!usedEvent)
						SendSubmitEventToSelectedObject();
				}
			}
			else
			{
				ProcessMouseEvent ();
			}
        }

        /// <summary>
        /// With nothing selected it sends nothing and returns false; otherwise it reports whether a
        /// submit handler used the event.
        /// </summary>
        protected bool SendSubmitEventToSelectedObject()
        {
            if (eventSystem.currentSelectedGameObject == null)
                return false;

            var data = GetBaseEventData();
            if (submitButtonPressed)
                ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.submitHandler);

            return data.used;
        }

        /// <summary>
        /// Sends at most one move event per call, gated by timing. With the defaults, the first
        /// push sends at once and sets the count to 1. Holding the same direction then waits
        /// repeatDelay, 0.5 s, and after that each repeat needs 1/10 = 0.1 s. A turn of 90 degrees
        /// or more (dot product not positive) uses the 0.1 s gap and restarts the count at 1.
        /// </summary>
        protected bool SendMoveEventToSelectedObject()
        {
            float time = Time.unscaledTime;

            Vector2 movement = this.movement;
            if (Mathf.Approximately(movement.sqrMagnitude, 0f))
            {
                // Releasing the input restarts the sequence, so the next push is handled as a
                // first press.
                m_ConsecutiveMoveCount = 0;
                return false;
            }

            bool allow = false;

            var similarDir = (Vector2.Dot(movement, m_LastMoveVector) > 0);
            if (!allow)
            {
                // Otherwise, user held down key or axis.
                // If direction didn't change at least 90 degrees, wait for delay before allowing consecutive event.
                if (similarDir && m_ConsecutiveMoveCount == 1)
                    allow = (time > m_PrevActionTime + m_RepeatDelay);
                // If direction changed at least 90 degree, or we already had the delay, repeat at repeat rate.
                else
                    allow = (time > m_PrevActionTime + 1f / m_InputActionsPerSecond);
            }
            if (!allow)
                return false;

            // 0.6 is the dead zone the axis data uses to pick a move direction from x and y.
            var axisEventData = GetAxisEventData(movement.x, movement.y, 0.6f);
            ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, axisEventData, ExecuteEvents.moveHandler);

            if (!similarDir)
                m_ConsecutiveMoveCount = 0;
            m_ConsecutiveMoveCount++;
            m_PrevActionTime = time;
            m_LastMoveVector = movement;

			if(SelectedGameObjectChangedDelegate != null)
			{
				SelectedGameObjectChangedDelegate(eventSystem.currentSelectedGameObject);
			}

            return axisEventData.used;
        }

        /// <summary>
        /// Mouse mode handles a single mouse pointer, id 0.
        /// </summary>
        protected void ProcessMouseEvent()
        {
            ProcessMouseEvent(0);
        }

        protected void ProcessMouseEvent(int id)
        {
            var mouseData = GetMousePointerEventData(id);

            // Only the left button gets hover processing, and its event data also carries the
            // scroll delta.
            var leftButtonData = mouseData.GetButtonState(PointerEventData.InputButton.Left).eventData;
            ProcessMousePress(leftButtonData);
            ProcessMove(leftButtonData.buttonData);
            ProcessDrag(leftButtonData.buttonData);

            ProcessMousePress(mouseData.GetButtonState(PointerEventData.InputButton.Right).eventData);
            ProcessDrag(mouseData.GetButtonState(PointerEventData.InputButton.Right).eventData.buttonData);
            ProcessMousePress(mouseData.GetButtonState(PointerEventData.InputButton.Middle).eventData);
            ProcessDrag(mouseData.GetButtonState(PointerEventData.InputButton.Middle).eventData.buttonData);

            // Scroll goes to the nearest IScrollHandler in the hierarchy under the pointer.
            if (!Mathf.Approximately(leftButtonData.buttonData.scrollDelta.sqrMagnitude, 0.0f))
            {
                var scrollHandler = ExecuteEvents.GetEventHandler<IScrollHandler>(leftButtonData.buttonData.pointerCurrentRaycast.gameObject);
                ExecuteEvents.ExecuteHierarchy(scrollHandler, leftButtonData.buttonData, ExecuteEvents.scrollHandler);
            }
        }

        /// <summary>
        /// With nothing selected it sends nothing and returns false; otherwise it reports whether
        /// the update handler used the event.
        /// </summary>
        protected bool SendUpdateEventToSelectedObject()
        {
            if (eventSystem.currentSelectedGameObject == null)
                return false;

            var data = GetBaseEventData();
            ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.updateSelectedHandler);
            return data.used;
        }

        /// <summary>
        /// Runs press and release for one button. On press it records the target and counts
        /// multi-clicks. On release it sends pointer-up, then a click if released over the same
        /// click handler, otherwise a drop when dragging, then end-drag and a state reset.
        /// </summary>
        protected void ProcessMousePress(MouseButtonEventData data)
        {
            var pointerEvent = data.buttonData;
            var currentOverGo = pointerEvent.pointerCurrentRaycast.gameObject;

            // PointerDown notification
            if (data.PressedThisFrame())
            {
                pointerEvent.eligibleForClick = true;
                pointerEvent.delta = Vector2.zero;
                pointerEvent.dragging = false;
				pointerEvent.useDragThreshold = true;
				pointerEvent.pressPosition = pointerEvent.position;
                pointerEvent.pointerPressRaycast = pointerEvent.pointerCurrentRaycast;

                DeselectIfSelectionChanged(currentOverGo, pointerEvent);

                // search for the control that will receive the press
                // if we can't find a press handler set the press
                // handler to be what would receive a click.
                var newPressed = ExecuteEvents.ExecuteHierarchy(currentOverGo, pointerEvent, ExecuteEvents.pointerDownHandler);

                // didnt find a press handler... search for a click handler
                if (newPressed == null)
                    newPressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);

                // Presses on the same target less than 0.3 s apart raise clickCount: presses at
                // 1.0 s and 1.2 s differ by 0.2 s and give a count of 2, while a 0.4 s gap resets
                // it to 1.
                float time = Time.unscaledTime;

                if (newPressed == pointerEvent.lastPress)
                {
                    var diffTime = time - pointerEvent.clickTime;
                    if (diffTime < 0.3f)
                        ++pointerEvent.clickCount;
                    else
                        pointerEvent.clickCount = 1;

                    pointerEvent.clickTime = time;
                }
                else
                {
                    pointerEvent.clickCount = 1;
                }

                pointerEvent.pointerPress = newPressed;
                pointerEvent.rawPointerPress = currentOverGo;

                pointerEvent.clickTime = time;

                // Save the drag handler as well
                pointerEvent.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(currentOverGo);

                // initializePotentialDrag lets the drag handler prepare before any drag actually
                // starts.
                if (pointerEvent.pointerDrag != null)
                    ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.initializePotentialDrag);
            }

            // PointerUp notification
            if (data.ReleasedThisFrame())
            {
                ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerUpHandler);

                // see if we mouse up on the same element that we clicked on...
                var pointerUpHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);

                // PointerClick and Drop events
                if (pointerEvent.pointerPress == pointerUpHandler && pointerEvent.eligibleForClick)
                {
                    ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerClickHandler);
                }
                else if (pointerEvent.pointerDrag != null && pointerEvent.dragging)
                {
                    ExecuteEvents.ExecuteHierarchy(currentOverGo, pointerEvent, ExecuteEvents.dropHandler);
                }

                // Clearing these means a later release with no new press finds no target to click,
                // drop on or end a drag for.
                pointerEvent.eligibleForClick = false;
                pointerEvent.pointerPress = null;
                pointerEvent.rawPointerPress = null;

                if (pointerEvent.pointerDrag != null && pointerEvent.dragging)
                    ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.endDragHandler);

                pointerEvent.dragging = false;
                pointerEvent.pointerDrag = null;

                // redo pointer enter / exit to refresh state
                // so that if we moused over somethign that ignored it before
                // due to having pressed on something else
                // it now gets it.
                if (currentOverGo != pointerEvent.pointerEnter)
                {
                    HandlePointerExitAndEnter(pointerEvent, null);
                    HandlePointerExitAndEnter(pointerEvent, currentOverGo);
                }
            }
        }
	}
	
}
