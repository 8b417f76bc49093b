/*
 * Keeps a rolling average of round-trip latency for a GameClient. Every 5 seconds a coroutine
 * started on the client sends a LatencyMeasureAction and schedules its own next run. The average
 * covers the last five results that were recorded.
 */
using UnityEngine;
using System.Collections;
using GarnoVik.Game;

public class LatencyMeasure
{
    const byte MAX_MEASUREMENTS = 5;
    int latencyAvgMS;
    const float UPDATE_FREQ_SEC = 5;
    int[] latencyMeasures;
    LatencyMeasureAction latencyMAc;
    byte indx;
    GameClient cl;
    public LatencyMeasure(GameClient gameClient){
        this.cl = gameClient;
        latencyMeasures = new int[MAX_MEASUREMENTS];
        latencyMAc = new LatencyMeasureAction(cl, null);
        // This first send has no callback, so its result is never recorded.
        latencyMAc.send();
        cl.StartCoroutine(updateLatency(UPDATE_FREQ_SEC));

    }
    IEnumerator updateLatency(float waitSec){
        yield return new WaitForSeconds(waitSec);
        ClientAction.ActionComplete onComplete = delegate(ClientAction s ){
            // Ring-buffer write; indx drops from 10 back to 5, which keeps it within a byte and at
            // least 5 once the buffer has filled.
            latencyMeasures[indx++ % MAX_MEASUREMENTS] = latencyMAc.getLatencyMS();
            if (indx >= MAX_MEASUREMENTS * 2){
                indx = MAX_MEASUREMENTS;
            }
            latencyAvgMS = calculateLatencyMSAvg();
        };
        latencyMAc = new LatencyMeasureAction(cl, onComplete);
        latencyMAc.send();
        cl.StartCoroutine(updateLatency(UPDATE_FREQ_SEC));
    }

    int calculateLatencyMSAvg(){
        int avgLatencyMS = 0;
        // Until the buffer fills, only written slots count, e.g. indx 3 averages slots 0 to 2;
        // after that all five are used.
        int maxTotalMeasurements = indx > MAX_MEASUREMENTS ? MAX_MEASUREMENTS : indx;
        int totalMeasurements = maxTotalMeasurements;
        for (int i = 0; i < totalMeasurements; i++){
            avgLatencyMS += latencyMeasures[i];
        }
        return Mathf.FloorToInt((float)avgLatencyMS/(float)totalMeasurements);
    }
    public int getLatencyAvgMS(){
        return latencyAvgMS;
    }
}
