using System.Collections.Generic;
using Jalbelio.Modals;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalbelio.Dashboard
{
  /// <summary>
  /// A button the dashboard can select. From Start until destroyed it is listed under its container
  /// tag, which is, unless set, the first label of the modal content it sits in (for a modal frame's
  /// button, of the content in that frame).
  /// </summary>
  public class ButtonDashboard : UIBehaviour
  {
    public static Dictionary<string, List<ButtonDashboard>> selectableContainers = new Dictionary<string, List<ButtonDashboard>>();

    public string containerTag;

    protected override void Start ()
    {
      if ( string.IsNullOrEmpty( containerTag ) )
      {
        ModalInsertable insertable = GetComponentInParent<ModalInsertable>();
        // The modal frame's own buttons (its close) belong to the content shown in that frame.
        ModalViewModel frame = GetComponentInParent<ModalViewModel>();
        if ( insertable == null && frame != null )
        {
          insertable = frame.myContentGO.GetComponentInChildren<ModalInsertable>();
        }
        containerTag = insertable != null && insertable.labels.Length > 0 ? insertable.labels[0] : string.Empty;
      }
      if ( !selectableContainers.ContainsKey( containerTag ) )
      {
        selectableContainers[containerTag] = new List<ButtonDashboard>();
      }
      selectableContainers[containerTag].Add( this );
    }

    protected override void OnDestroy ()
    {
      if ( containerTag != null && selectableContainers.ContainsKey( containerTag ) )
      {
        selectableContainers[containerTag].Remove( this );
      }
    }

    /// <summary>
    /// A button without a Selectable beside it is always interactable.
    /// </summary>
    public bool IsInteractable ()
    {
      Selectable selectable = GetComponent<Selectable>();
      return selectable == null || selectable.IsInteractable();
    }

    /// <summary>
    /// The nearest usable button of the same container that lies in the direction, or null.
    /// </summary>
    public ButtonDashboard GetNextInDirection ( MoveDirection direction )
    {
      Vector3 dir = direction == MoveDirection.Left ? Vector3.left : direction == MoveDirection.Right ? Vector3.right
        : direction == MoveDirection.Up ? Vector3.up : direction == MoveDirection.Down ? Vector3.down : Vector3.zero;
      ButtonDashboard best = null;
      float bestDistance = float.MaxValue;
      foreach ( ButtonDashboard other in selectableContainers[containerTag] )
      {
        if ( other == this || other.IsDestroyed() || !other.IsActive() || !other.IsInteractable() )
        {
          continue;
        }
        Vector3 delta = other.transform.position - transform.position;
        if ( Vector3.Dot( dir, delta ) > 0 && delta.magnitude < bestDistance )
        {
          best = other;
          bestDistance = delta.magnitude;
        }
      }
      return best;
    }
  }
}
