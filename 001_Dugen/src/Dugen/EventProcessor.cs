/*
 * Keeps the pending game events and prunes them between turns. Add appends to list; the clearing
 * methods gather expired events into processedList, then remove those from list in a second loop
 * and empty processedList. Remove only stages an event, so the event stays in list until the next
 * ClearForTurn or ClearForMonstersTurn.
 */
using System.Collections.Generic;

namespace Dugen
{
    public class EventProcessor
    {
    private List<GameEvent> list = new List<GameEvent>();
    private List<GameEvent> processedList = new List<GameEvent>();
#region "Interface"
    /// <summary>
    /// Drops expired events that are not scenes. At turn 5, an event ending on 4 or on 0 goes and
    /// one ending on 5 stays.
    /// </summary>
    public void ClearForTurn(int turn)
    {
      int endTurn;
      foreach(GameEvent ev in list){
	if(ev.GetID() != GameEventID.SCENE){
	  endTurn = ev.GetEndTurn();

	  if(endTurn < turn || endTurn == 0){
	    processedList.Add(ev);
	  }
	}
      }

      // Removal runs after the scan because a List cannot be changed while foreach walks it.
      foreach(GameEvent ev in processedList){
	list.Remove(ev);
      }

      processedList.Clear();
    }

    /// <summary>
    /// Uses &lt;= and also takes scene events, so at turn 5 an event ending on 5 goes too.
    /// </summary>
    public void ClearForMonstersTurn(int turn)
    {
      int endTurn;
      foreach(GameEvent ev in list){
	endTurn = ev.GetEndTurn();

	if(endTurn <= turn || endTurn == 0){
	    processedList.Add(ev);
	}
      }

      foreach(GameEvent ev in processedList){
	list.Remove(ev);
      }

      processedList.Clear();
    }

    public void Clear()
    {
      processedList.Clear();
      list.Clear();
    }

    /// <summary>
    /// Staged events also include any already queued by the clearing loops.
    /// </summary>
    public void Remove(GameEvent e)
    {
      processedList.Add(e);
    }

    public void Add(GameEvent ev)
    {
      list.Add(ev);
    }

    /// <summary>
    /// Returns the live list, so changes made by callers change the queue itself.
    /// </summary>
    public List<GameEvent> GetList()
    {
      return list;
    }
#endregion

#region "Helper functions"
    /// <summary>
    /// An end turn of 0 counts as expired, so the next clearing pass of either kind removes the
    /// event.
    /// </summary>
    public void QueueThisTurn(GameEvent gameEvent)
    {
      gameEvent.SetEndTurn(0);
      Add(gameEvent);
    }
#endregion
    }
}
