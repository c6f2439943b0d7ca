/*
 * Lets the player destroy one polyomino piece by tapping it during a slowed-down countdown of 5.
 * action hides gesture input, slows time, allows camera dragging and starts the countdown. Update
 * then tracks the press each frame through handleRaycast. end runs when the countdown finishes or
 * after a deletion; it restores input, camera and time, and consumes one unit if action was asked
 * to.
 */
using Bonusator;
using Gesturator;
using UnityEngine;

namespace Bonusator
{
    /// <summary>
    /// Removes one part by click.
    /// </summary>
    public class DestroyPieceHandler : BonusHandler
    {
        public LayerMask mask;
        public bool isActive;

        public CircleCamera cameraHandler;
        public GesturatorRoot gesturator;
        public TerrainGenerator generator;
        public GuiCountdown countdown;

        private bool isLastActionConsuming;

        private Transform rayStart;
        private Transform rayEnd;
        private Vector3 source;

        private void Start()
        {
            cameraHandler = FindObjectOfType<CircleCamera>();
            gesturator = FindObjectOfType<GesturatorRoot>();
            generator = FindObjectOfType<TerrainGenerator>();
            countdown = FindObjectOfType<GuiCountdown>();
        }

        public override void action(Bonus info, bool consume = true)
        {
            this.info = info;
            isLastActionConsuming = consume;
            gesturator.gameObject.SetActive(false);
            Singleton<TimeScaler, DestroyOnLoad>.Instance.setTime(0.002f, 0.2f, false);
            cameraHandler.dragCamera = true;
            isActive = true;
            countdown.startCountdown(5, "TAP ON POLYOMINO TO DESTROY", end);
        }

        private void Update()
        {
            if (isActive)
            {
                handleRaycast();
            }
        }

        public void end()
        {
            gesturator.gameObject.SetActive(true);
            cameraHandler.dragCamera = false;
            TimeScaler.resetToGameTime(0.3f);
            if (isLastActionConsuming)
            {
                consume(1);
            }
            isActive = false;
            countdown.cancelCountdown();
        }

        public void handleRaycast()
        {
            source = Vector3.zero;
            // A touch only counts while it is moving, a held mouse button is the fallback, and a
            // zero source means nothing is pressed.
            if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                source = Input.GetTouch(0).position;
            }
            else if (Input.GetMouseButton(0))
            {
                source = Input.mousePosition;
            }
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(source);
            if (source != Vector3.zero)
            {
                if (Physics.Raycast(ray, out hit, 1000, mask))
                {
                    // The first hit of a press fixes the piece in rayStart. Later hits update
                    // rayEnd unless rayStart holds this handler's own transform, which marks a
                    // press that has left every piece.
                    if (rayStart == null)
                    {
                        // The piece is the PartHandler the hit collider belongs to.
                        rayStart = hit.collider.GetComponentInParent<PartHandler>().transform;
                    }
                    else if (rayStart != transform)
                    {
                        rayEnd = hit.collider.GetComponentInParent<PartHandler>().transform;
                    }
                }
                else
                {
                    // Missing all pieces during the press cancels the selection until release.
                    rayStart = transform;
                    rayEnd = null;
                }
            }
            else
            {

                // On release a piece is deleted only if the press started and ended on it. Hits on
                // A in two frames give rayStart = rayEnd = A, while a drag from A to B, or a
                // one-frame press that leaves rayEnd null, deletes nothing.
                if (rayStart == rayEnd && rayStart != null)
                {
                    PartHandler handler = rayStart.GetComponent<PartHandler>();
                    handler.delete();
                    end();
                }
                rayStart = null;
                rayEnd = null;
            }
        }
    }
}
