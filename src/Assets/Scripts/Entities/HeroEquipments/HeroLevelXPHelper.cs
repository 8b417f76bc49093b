using UnityEngine;

public class HeroLevelXPHelper {}
