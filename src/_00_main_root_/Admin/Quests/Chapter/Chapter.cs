/*
 * Builds a directed graph of one chapter's quests from the chapter model's dependency lists and
 * sorts the quests into levels, counted in steps from the quests with no dependencies. It then
 * tracks each quest's state: complete, available, not available, doing or selected. The list of
 * completed node indices is the single input to loadPath. loadPath marks those nodes complete,
 * works out which of the rest are available, and picks a selection. When the quest in progress
 * finishes, checkForCurQuestState or setQuestReclaimed appends its index to that list and runs
 * loadPath again. createGraph must run before loadPath, because loadPath reads the nodes and
 * levels it creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Debug = UnityEngine.Debug;

public class Chapter
{
    /// <summary>
    /// Raised by selectNodeIndx after every selection change, including the ones loadPath makes on
    /// its own.
    /// </summary>
    public delegate void QuestSelectedChanged();
    public event QuestSelectedChanged OnQuestSelectedChanged;
    /// <summary>
    /// createGraph assigns levels 0 to 3, which gives four levels at most.
    /// </summary>
    public const int MAX_LEVELS = 4;
    /// <summary>
    /// Used only as the starting capacity of lists; a level can still hold more nodes than this.
    /// </summary>
    public const int MAX_NODES_PER_LEVEL = 3;

    private QuestChapterModel chapterModel;
    private SparseGraph<QuestGraphNode, GraphEdge> chapterGraph;
    /// <summary>
    /// Maps a quest name to its graph node index. It is filled in createGraph and used to turn
    /// dependency names into edges.
    /// </summary>
    private IDictionary<string, int> questNameToIndx;
    /// <summary>
    /// Indices of completed nodes, in completion order. The list passed to loadPath is stored as is
    /// and appended to later, so the caller's list grows with it.
    /// </summary>
    private IList<int> hisCompletePath;
    /// <summary>
    /// -1 means no node is selected.
    /// </summary>
    private int nodeSelIndx;
    /// <summary>
    /// -1 means no quest is in progress.
    /// </summary>
    private int doingQuestIndx;
    /// <summary>
    /// Number of non-empty levels (0 to 4), counted once in createGraph.
    /// </summary>
    private int maxLevels; 
 
    /// <summary>
    /// Starts a chapter with no progress.
    /// </summary>
    public Chapter(QuestChapterModel chapterModel)
    {
      this.chapterModel = chapterModel;
      this.questNameToIndx = new Dictionary<string, int>();
      this.nodeSelIndx = -1;
      this.doingQuestIndx = -1;

      createGraph();

      // A new list is passed so that later completions have a list to be appended to.
      loadPath(new List<int>());      
    }

    /// <summary>
    /// Restores a saved chapter from its completed node indices, the node in progress (-1 for none)
    /// and that quest's current count.
    /// </summary>
    public Chapter(QuestChapterModel chapterModel, IList<int> questCompleteIndx, int indxDoing, int curCount)
    {
      this.chapterModel = chapterModel;
      questNameToIndx = new Dictionary<string, int>();
      this.nodeSelIndx = -1;
      // Set before loadPath runs, so loadPath marks this node as Doing and selects it.
      this.doingQuestIndx = indxDoing;
      
      createGraph();
      loadPath(questCompleteIndx);

      if (doingQuestIndx != -1)
      {
        // The Quest was created with value 0 in createGraph. This call sets the saved count and
        // rebuilds its trigger from that count.
        Quest q = this.getQuestDoing();
        q.setInitialValue(curCount);
      }    
    }

    /// <summary>
    /// A node that is not complete becomes Available if it is a root (level 0) or if at least one
    /// of its parents is complete; otherwise it becomes NotAvaliable. One completed parent is
    /// enough: if C depends on A and B and only A is complete, C is available.
    /// </summary>
    public void loadPath(IList<int> pathHistoyComplete)
    {
      hisCompletePath = pathHistoyComplete;
      int indxHigh = -1;
      int heighestLevelAvaliable = -1;

      // Every index in the history must be a valid node index.
      for (int i = 0; i < pathHistoyComplete.Count; i++)
      {
        int indx = pathHistoyComplete[i];
        QuestGraphNode node = chapterGraph.getNode(indx);
        node.setState(QuestGraphNode.State.Complete);        
      }
      IList<QuestGraphNode> nodes = chapterGraph.getNodes();

      for (int j = 0; j < nodes.Count; j++)
      {
        if (!nodes[j].isComplete())
        {
          bool hasAliveParents = false;
          bool isRoot = nodes[j].getLevel() == 0;

          if (!isRoot)
          {
            IList<QuestGraphNode> pNodes = chapterGraph.getNodesTo(nodes[j].getIndex());

            for (int parentIndx = 0; parentIndx < pNodes.Count; parentIndx++)
            {
              if (pNodes[parentIndx].isComplete())
              {
                hasAliveParents = true;
                break;
              }
            }            
          }

          bool haveToSetAvailable = isRoot || hasAliveParents;
          if (haveToSetAvailable)
          {
            int level = nodes[j].getLevel();

            // Keeps the first available node found on the highest level. indxHigh stores the
            // position j in the getNodes list.
            if (nodes[j].getLevel() > heighestLevelAvaliable)
            {
              indxHigh = j;
              heighestLevelAvaliable = level;
            }

            nodes[j].setState(QuestGraphNode.State.Available);
          }
          else
          {
            nodes[j].setState(QuestGraphNode.State.NotAvaliable);
          }
        }
      }

      // Selection priority: first the quest in progress, whose Doing state replaces the Available
      // state set above. Next comes the highest-level available node. Last comes the final node in
      // the list.
      if (doingQuestIndx != -1)
      {
        QuestGraphNode node = chapterGraph.getNode(doingQuestIndx);
        node.setState(QuestGraphNode.State.Doing);
        selectNodeIndx(doingQuestIndx);
      }
      else if (indxHigh != -1)
      {
        selectNodeIndx(indxHigh);
      }
      else
      {
        // Reached when no incomplete node is available, for example when every node is complete.
        selectNodeIndx(nodes.Count-1);
      }
    }

    /// <summary>
    /// Starts the currently selected quest, so a node must be selected first.
    /// </summary>
    public void acceptQuest()
    {
      doingQuestIndx = nodeSelIndx;
      QuestGraphNode node = chapterGraph.getNode(doingQuestIndx);
      node.setState(QuestGraphNode.State.Doing);
    }

    /// <summary>
    /// Only the node's state changes here; doingQuestIndx keeps its value.
    /// </summary>
    public void cancelCurQuest()
    {      
      QuestGraphNode node = chapterGraph.getNode(doingQuestIndx);
      node.setState(QuestGraphNode.State.Available);
    }

    /// <summary>
    /// Polled check. Once the reward of the quest in progress is claimed, the quest moves into the
    /// completion history, the doing index is cleared and all states are recomputed.
    /// </summary>
    public void checkForCurQuestState()
    {
      if(isDoingAQuest())
      {
        QuestGraphNode node = chapterGraph.getNode(doingQuestIndx);
        Quest quest = node.getQuest();

        if (quest.isRewardClaimed())
        {                                 
          hisCompletePath.Add(doingQuestIndx);
          doingQuestIndx = -1;          

          loadPath(hisCompletePath);          
        }   
      }      
    }    

    /// <summary>
    /// Clears the node's selected flag without raising OnQuestSelectedChanged.
    /// </summary>
    public void resetSelection()
    {
      if(nodeSelIndx != -1)
      {
        chapterGraph.getNode(nodeSelIndx).setSelected(false);
        nodeSelIndx = -1;
      }      
    }

    /// <summary>
    /// Sets only the index. Node selected flags are not touched and no event is raised.
    /// </summary>
    public void setIndxSelection(int sel)
    {
      nodeSelIndx = sel;
    }

    public QuestChapterModel getChModel()
    {
      return chapterModel;
    }

    public bool isQuestSelectedNotAvaliable()
    {
      return chapterGraph.getNode(nodeSelIndx).isNotAvaliable();
    }

    /// <summary>
    /// The first pass adds one node per quest model, each with a new Quest at value 0, and records
    /// name to index. The second pass adds a parent-to-child edge for each comma-separated name in
    /// Dependencies. Quest names must be unique, because Dictionary.Add throws on a duplicate.
    /// Dependency names must match a quest name exactly, with no spaces, because the indexer throws
    /// KeyNotFoundException for an unknown name.
    /// </summary>
    private void createGraph()
    {
      chapterGraph = new SparseGraph<QuestGraphNode, GraphEdge>(true);
      IList<QuestModel> questsModels = QuestModel.getQuests(chapterModel);

      questNameToIndx.Clear();
      for (int q = 0; q < questsModels.Count; q++)
      {
        Quest quest = new Quest(questsModels[q], 0);
        int freeIndx = chapterGraph.getNextFreeNodeIndex();        
        QuestGraphNode node = new QuestGraphNode(quest, freeIndx);
        chapterGraph.addNode(node);
        questNameToIndx.Add(quest.getQuestModel().Name, freeIndx);
      }

      for (int q = 0; q < questsModels.Count; q++)
      {
        QuestModel qm = questsModels[q];
        if (string.IsNullOrEmpty(qm.Dependencies))
        {
          continue;
        }

        string[] parentsNames = qm.Dependencies.Split(',');
        int toIndx = questNameToIndx[qm.Name];

        for (int d = 0; d < parentsNames.Length; d++)
        {
          string parentName = parentsNames[d];
          int fromIndx = questNameToIndx[parentName];
          GraphEdge edge = new GraphEdge(fromIndx, toIndx);
          chapterGraph.addEdge(edge);
        }
      }

      // Roots are nodes with no incoming edges, and each later level holds the direct children of
      // the level before it. Levels are applied in order, so a node reached at two depths keeps
      // the deeper one. Example: with A->B, A->C and B->C, the levels are roots {A}, child0 {B,C}
      // and child1 {C}, so C ends on level 2 and maxLevels is 3.
      IList<QuestGraphNode> allNodes = chapterGraph.getNodes();      
      IList<QuestGraphNode> rootNodes = getConnectedNodes(chapterGraph, allNodes, true);
      IList<QuestGraphNode> child0Nodes = getConnectedNodes(chapterGraph, rootNodes, false);
      IList<QuestGraphNode> child1Nodes = getConnectedNodes(chapterGraph, child0Nodes, false);
      IList<QuestGraphNode> child2Nodes = getConnectedNodes(chapterGraph, child1Nodes, false);

      // maxLevels starts at the field default of 0 and goes up by one for each non-empty level.
      this.maxLevels = rootNodes.Count > 0 ? maxLevels + 1 : maxLevels;
      this.maxLevels = child0Nodes.Count > 0 ? maxLevels + 1 : maxLevels;
      this.maxLevels = child1Nodes.Count > 0 ? maxLevels + 1 : maxLevels;
      this.maxLevels = child2Nodes.Count > 0 ? maxLevels + 1 : maxLevels;

      setLevelOnNodes(rootNodes, 0);
      setLevelOnNodes(child0Nodes, 1);
      setLevelOnNodes(child1Nodes, 2);
      setLevelOnNodes(child2Nodes, 3);         
    }
    
    /// <summary>
    /// Linear scan over all nodes; returns an empty list when no node has that level.
    /// </summary>
    public IList<QuestGraphNode> getNodesAtLevel(int level)
    {
      IList<QuestGraphNode> allNodes = chapterGraph.getNodes();
      IList<QuestGraphNode> validNodes = new List<QuestGraphNode>(MAX_NODES_PER_LEVEL);

      for (int i = 0; i < allNodes.Count; i++)
      {
        if (allNodes[i].getLevel() == level)
        {
          validNodes.Add(allNodes[i]);
        }
      }

      return validNodes;    
    }

    /// <summary>
    /// With findRoots set, keeps the given nodes that have no incoming edges. Otherwise returns the
    /// union of their outgoing neighbours, with duplicates removed through a linear Contains check.
    /// </summary>
    private IList<QuestGraphNode> getConnectedNodes(SparseGraph<QuestGraphNode, GraphEdge> chapterGraph, IList<QuestGraphNode> nodes, bool findRoots)
    {
      IList<QuestGraphNode> rt = new List<QuestGraphNode>(MAX_NODES_PER_LEVEL);
      for (int n = 0; n < nodes.Count; n++)
      {
        QuestGraphNode node = nodes[n];

        if (findRoots)
        {
          bool isRoot = chapterGraph.numEdgesTo(node.getIndex()) == 0;
          if(isRoot)
          {
            rt.Add(node);
          }
        }           
        else
        {
          IList<QuestGraphNode> neighbours = chapterGraph.getNeighbours(node.getIndex());

          for (int nn = 0; nn < neighbours.Count; nn++)
          {
            if (!rt.Contains(neighbours[nn]))
            {
              rt.Add(neighbours[nn]);
            }
          }
        }
      }

      return rt;
    }

    private void setLevelOnNodes(IList<QuestGraphNode> levelNodes, int level)
    {
      for (int i = 0; i < levelNodes.Count; i++)
      {
        levelNodes[i].setLevel(level);
      }
    }

    /// <summary>
    /// Returns true only if every node is complete, and also for a graph with no nodes.
    /// </summary>
    public bool isCompleted()
    {
      bool rt = false;
      IList<QuestGraphNode> allNodes = chapterGraph.getNodes();

      for (int i = 0; i < allNodes.Count; i++)
      {
        if (!allNodes[i].isComplete())
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Checks only the deepest non-empty level (maxLevels - 1). If maxLevels is 0, level -1 has no
    /// nodes, so the result is true.
    /// </summary>
    public bool canAdvanceChapter()
    {
      bool advChapter = true;

      IList<QuestGraphNode> allNodes = getNodesAtLevel(maxLevels - 1);

      for (int i = 0; i < allNodes.Count; i++)
      {
        if (!allNodes[i].isComplete())
        {
          advChapter = false;
          break;
        }
      }

      return advChapter;
    }

    public SparseGraph<QuestGraphNode, GraphEdge> getGraph()
    {
      return this.chapterGraph;
    }

    /// <summary>
    /// Returns the live history list, not a copy.
    /// </summary>
    public IList<int> getPath()
    {
      return hisCompletePath;
    }

    public int getIndxDoing()
    {
      return doingQuestIndx;
    }

    public bool isDoingAQuest()
    {
      return (this.doingQuestIndx != -1);
    }

    /// <summary>
    /// Does the same as checkForCurQuestState without checking the reward-claimed flag, so a quest
    /// must be in progress.
    /// </summary>
    public void setQuestReclaimed()
    {      
      hisCompletePath.Add(doingQuestIndx);
      doingQuestIndx = -1;

      loadPath(hisCompletePath);
    }

    /// <summary>
    /// Needs doingQuestIndx to point at a node.
    /// </summary>
    public Quest getQuestDoing()
    {
      return chapterGraph.getNode(doingQuestIndx).getQuest();
    }
       
    public QuestGraphNode getQuestNodeSelected()
    {
      return chapterGraph.getNode(nodeSelIndx);
    }
        
    /// <summary>
    /// No node state changes until the next loadPath.
    /// </summary>
    public void setIndxDoing(int indxDoing)
    {
      this.doingQuestIndx = indxDoing;
    }

    /// <summary>
    /// Clears the old node's flag, sets the new one and raises the event. nodeIndx must be a valid
    /// node index.
    /// </summary>
    public void selectNodeIndx(int nodeIndx)
    {
      if(nodeSelIndx != -1)
      {
        chapterGraph.getNode(nodeSelIndx).setSelected(false);
      }
      nodeSelIndx = nodeIndx;
      chapterGraph.getNode(nodeSelIndx).setSelected(true);

      if(OnQuestSelectedChanged != null)
      {
        OnQuestSelectedChanged();
      }
    }

    public Quest getQuestSel()
    {
      return chapterGraph.getNode(nodeSelIndx).getQuest();
    }

    public void printGraph()
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();

      //Nodes
      int i = chapterGraph.getNumNodes();
      // i-- > 0 visits indices numNodes-1 down to 0.
      while (i-- > 0)
      {
        QuestGraphNode node = chapterGraph.getNode(i);
        QuestModel qm = node.getQuest().getQuestModel();
        sb.Append(qm).Append("|");
      }

      sb.AppendLine().Append("Connections").AppendLine();

      i = chapterGraph.getNumNodes();
      // Writes one line per node, listing its outgoing edges as parent->child names.
      while (i-- > 0)
      {
        QuestGraphNode node = chapterGraph.getNode(i);
        IList<QuestGraphNode> neighbours = chapterGraph.getNeighbours(i);

        for (int n = 0; n < neighbours.Count; n++)
        {
          sb.Append(node.getQuest().getQuestModel().Name).Append("->")
          .Append(neighbours[n].getQuest().getQuestModel().Name);
        }
        sb.AppendLine();
      }

      Debug.Log(sb.ToString());
    }

    /// <summary>
    /// Builds a whole next Chapter, graph included, only to test whether one exists.
    /// </summary>
    public bool isLastChapter()
    {
      return next() == null;
    }

    /// <summary>
    /// Gets the model that follows this chapter's TID. The new chapter starts with no progress.
    /// </summary>
    public Chapter next()
    {      
      QuestChapterModel model = this.chapterModel.getNextLevel(this.chapterModel.TID);      

      Chapter ch = null;

      if (model != null)
      {
        ch = new Chapter(model);
      }

      return ch;
    }

    public int getMaxLevels()
    {
      return maxLevels;
    }
}
