// Order matters: RegionPanel's buttons pass the ints.
public enum E_REGION { AUTO, US, EU, ASIA, SA }
