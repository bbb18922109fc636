/*
 * Pulls particles toward a target along quadratic Bézier curves. Play moves the emitter to a start
 * transform and simulates in the target's space, so the curve end p2, at zero, is the target
 * itself. Each Update, every particle older than stopTime gets a start point p0 and a random
 * control point p1 the first time it qualifies; it is then placed on the curve by the fraction of
 * its remaining life.
 */
using UnityEngine;

public class ParticleSystemMove : MonoBehaviour
{
	ParticleSystem par;
	ParticleSystem.Particle[] arrPar;
	int arrCount = 0;
	/// <summary>
	/// Number of qualifying particles that already have p0 and p1 assigned; it resets to 0 when the
	/// system stops.
	/// </summary>
	int top = 0;

	/// <summary>
	/// 速度
	/// </summary>
	public float speed = 0.1f;

	/// <summary>
	/// 设置停止时间
	/// </summary>
	public float stopTime = 0.2f;

	/// <summary>
	/// 贝塞尔系数（D/B）
	/// </summary>
	public float BezierParam = 2f;

	/// <summary>
	/// 起点
	/// </summary>
	public Transform startTrans;

	Vector3[] p0 = new Vector3[50];
	Vector3[] p1 = new Vector3[50];
	Vector3 p2 = Vector3.zero;

	Transform target;


	int audioIndex;

	void Awake()
	{
		par = GetComponent<ParticleSystem>();
		arrPar = new ParticleSystem.Particle[par.main.maxParticles];
	}

	bool startPlayAudio;
	float lastPlayAudioTime;

	void Update()
	{
		if (par && par.isPlaying && target)//粒子播放并达到关闭最小时间因子，开始改变位置数据
		{
			arrCount = par.GetParticles(arrPar);
			int i = 0;
			for (int a = 0; a < arrCount; a++)
			{
				// The n-th particle past stopTime in this frame uses slot n, and a slot is filled
				// only the first time that count reaches it.
				if (arrPar[a].startLifetime - arrPar[a].remainingLifetime > stopTime)//关闭外
				{
					if (i >= top)
					{
						p0[top] = arrPar[a].position;
						GenerateP1(top);
						top++;
					}
					i++;
				}
			}

			i = 0;
			for (int a = 0; a < arrCount; a++)
			{
				if (arrPar[a].startLifetime - arrPar[a].remainingLifetime > stopTime)
				{
					// Curve parameter: with lifetime 1, stopTime 0.2 and 0.4 remaining, t = 1 −
					// 0.4/0.8 = 0.5; speed 0.1 scales it to 0.05, then it is clamped to 0..1.
					var t = 1 - arrPar[a].remainingLifetime / (arrPar[a].startLifetime - stopTime);
					t *= speed;
					t = Mathf.Clamp01(t);
					startPlayAudio = true;
					lastPlayAudioTime = -1;
					arrPar[a].position = (1 - t) * (1 - t) * p0[i] + 2 * (1 - t) * t * p1[i] + t * t * p2;
					i++;

				}
			}

			par.SetParticles(arrPar, arrCount);
		}

		if (par && !par.isPlaying)
		{
			startPlayAudio = false;
			top = 0;
		}

		if (startPlayAudio)
		{
			if ((Time.time - lastPlayAudioTime) > 0.08f)
			{
				lastPlayAudioTime = Time.time;
			}
		}
	}

	/// <summary>
	/// For each axis, picks p1 between p2 and a point BezierParam-dependent beyond p0. With
	/// BezierParam 2, p2 at 0 and p0.x = 4, the bound is 6, so the range is swapped to 0..6. The
	/// three-line arithmetic swap orders the bounds for Random.Range.
	/// </summary>
	void GenerateP1(int index)//随机数生成器
	{
		var from = p0[index].x * (BezierParam + 1) / BezierParam - p2.x / BezierParam;
		var to = p2.x;
		if (from > to)
		{
			from = from + to;
			to = from - to;
			from = from - to;
		}
		p1[index].x = Random.Range(from, to);

		from = p0[index].y * (BezierParam + 1) / BezierParam - p2.y / BezierParam;
		to = p2.y;
		if (from > to)
		{
			from = from + to;
			to = from - to;
			from = from - to;
		}
		p1[index].y = Random.Range(from, to);

		from = p0[index].z * (BezierParam + 1) / BezierParam - p2.z / BezierParam;
		to = p2.z;
		if (from > to)
		{
			from = from + to;
			to = from - to;
			from = from - to;
		}
		p1[index].z = Random.Range(from, to);
	}

	public void Play(Transform InStartTrans, Transform aimTarget)
	{
		target = aimTarget;
		transform.position = InStartTrans.position;
		var main = par.main;
		main.simulationSpace = ParticleSystemSimulationSpace.Custom;
		main.customSimulationSpace = target;
		par.Play();
		startPlayAudio = false;
	}
}
