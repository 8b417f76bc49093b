/*
 * A class with only an empty constructor and no state.
 */
using UnityEngine;

public class UnitTestCreateALotOfNodes {

    public UnitTestCreateALotOfNodes() {
    }

}
