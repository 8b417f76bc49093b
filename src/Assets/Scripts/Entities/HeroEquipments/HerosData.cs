using UnityEngine;

public class HerosData {}
