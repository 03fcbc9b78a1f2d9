// Small working replacements for two outside plug-ins: UnbiasedTime (the time now, from this machine's
// clock) and Job (a coroutine that says whether it is still running).
using System;
using System.Collections;
using UnityEngine;

public class UnbiasedTime
{
	public static UnbiasedTime Instance = new UnbiasedTime();
	public DateTime Now() => DateTime.Now;
}

public class Job
{
	class JobRunner : MonoBehaviour { }
	static JobRunner runner;
	readonly IEnumerator routine;

	public bool running { get; private set; }

	public Job(IEnumerator routine, bool start)
	{
		this.routine = routine;
		if (start) Start();
	}

	public void Start()
	{
		if (runner == null) runner = new GameObject("JobRunner").AddComponent<JobRunner>();
		running = true;
		runner.StartCoroutine(Run());
	}

	IEnumerator Run()
	{
		yield return routine;
		running = false;
	}
}
