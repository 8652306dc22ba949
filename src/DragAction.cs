/*
 * A drag callback taking pointer data and a dragged element whose container type must match its
 * own.
 */
using UnityEngine.EventSystems;

public delegate void DragAction<TContainer, TDragElement>(PointerEventData data, TDragElement dragElement)
    where TContainer : UIDragContainer<TContainer, TDragElement>
    where TDragElement : UIDragElement<TContainer, TDragElement>;
