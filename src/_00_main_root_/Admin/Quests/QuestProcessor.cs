/*
 * Pre- and post-processing hooks for a quest on the big map; both methods are empty.
 */
using UnityEngine;

public class QuestProcessor {

    public QuestProcessor() {
    }

    public void preProcess(BigMap bigMap, Quest quest) {
    }

    public void postProcess(BigMap bigMap, Quest quest) {
    }
}
