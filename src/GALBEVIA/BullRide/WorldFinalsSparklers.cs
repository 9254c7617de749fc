/*
 * Runs a repeating show over the sparklers array by switching each particle system's emission on
 * and off. After a 1 second initial delay, Update picks one of three routines with roughly equal
 * odds: all on, a one-by-one wave, or alternating odd and even bursts. The routine is stepped
 * every frame until its Update returns false. Then every emitter is switched off, and a 3 second
 * wait comes before the next pick.
 */
using UnityEngine;

namespace GALBEVIA.BullRide
{
	public class WorldFinalsSparklers : MonoBehaviour
	{
		private const float ROUTINE_INITIAL_DELAY = 1f;
		private const float ROUTINE_DELAY = 3f;

		public ParticleSystem[] sparklers;

		private float _routineDelayFuse;
		private Routine _routine;

		//---

		private class Routine
		{
			protected ParticleSystem[] _sparklers;
			protected float _fuse;

			public Routine(ParticleSystem[] sparklers, float time)
			{
				_sparklers = sparklers;
				_fuse = time;
			}

			/// <summary>
			/// Counts the fuse down and reports whether time remains; the overriding routines call
			/// it but decide their own end.
			/// </summary>
			public virtual bool Update()
			{
				_fuse -= Time.deltaTime;
				return _fuse > 0f;
			}
		}

		private class AllOnRoutine : Routine
		{
			private const float TIME = 1f;

			/// <summary>
			/// Only switches everything on; the outer Update turns emission off once the 1 second
			/// fuse runs out.
			/// </summary>
			public AllOnRoutine(ParticleSystem[] sparklers) : base(sparklers, TIME)
			{
				foreach (var ps in _sparklers)
				{
					ps.enableEmission = true;
				}
			}
		}

		private class WaveRoutine : Routine
		{
			private const float SEQ_TIME = 0.2f;
			private const float BURST_TIME = 0.35f;

			private bool _leftToRight;

			private float _seqFuse;
			private int _nextBurst;
			private float[] _burstFuses;

			public WaveRoutine(ParticleSystem[] sparklers, bool leftToRight) : base(sparklers, sparklers.Length * SEQ_TIME + BURST_TIME)
			{
				_leftToRight = leftToRight;

				// A tiny fuse makes the first burst fire on the first Update instead of after
				// SEQ_TIME.
				_seqFuse = 1e-4f;
				// With leftToRight set, the wave walks indices from the last one down to 0;
				// otherwise it walks from 0 upward.
				_nextBurst = _leftToRight ? _sparklers.Length - 1 : 0;

				_burstFuses = new float[sparklers.Length];
				for (var i = 0; i < _burstFuses.Length; i++)
				{
					_burstFuses[i] = 0f;
				}
			}

			public override bool Update()
			{
				base.Update();

				if (_seqFuse > 0f)
				{
					_seqFuse -= Time.deltaTime;
					if (_seqFuse <= 0f)
					{
						// Each step lights one sparkler for BURST_TIME and schedules the next
						// SEQ_TIME later. Adding to the fuse keeps the frame's leftover time. No
						// step is scheduled past either end of the array.
						_sparklers[_nextBurst].enableEmission = true;
						_burstFuses[_nextBurst] = BURST_TIME;

						if (_leftToRight)
						{
							_nextBurst--;
							if (_nextBurst >= 0)
							{
								_seqFuse += SEQ_TIME;
							}
						}
						else
						{
							_nextBurst++;
							if (_nextBurst < _sparklers.Length)
							{
								_seqFuse += SEQ_TIME;
							}
						}
					}
				}
				for (var i = 0; i < _burstFuses.Length; i++)
				{
					if (_burstFuses[i] > 0f)
					{
						_burstFuses[i] -= Time.deltaTime;
						if (_burstFuses[i] <= 0f)
						{
							_sparklers[i].enableEmission = false;
							// The routine ends when the last sparkler in walk order finishes. With
							// 5 sparklers that happens 4 × 0.2 + 0.35 = 1.15 s after the first
							// burst.
							if (i == (_leftToRight ? 0 : _burstFuses.Length - 1))
							{
								return false;
							}
						}
					}
				}
				return true;
			}
		}

		private class AlternatingRoutine : Routine
		{
			private const int BURST_COUNT = 7;
			private const float ALTERNATE_TIME = 0.5f;
			private const float BURST_TIME = 0.3f;

			private float _alternateFuse;
			private int _burstCount;
			private bool _odd;
			private float _oddBurstFuse;
			private float _evenBurstFuse;

			/// <summary>
			/// Bursts alternate between even and odd indices every ALTERNATE_TIME, starting with
			/// even here, for BURST_COUNT bursts in all.
			/// </summary>
			public AlternatingRoutine(ParticleSystem[] sparklers) : base(sparklers, 3.8f)
			{
				_alternateFuse = ALTERNATE_TIME;
				_burstCount = 0;
				_odd = false;
				_oddBurstFuse = 0f;
				_evenBurstFuse = 0f;

				Burst();
			}

			private void Burst()
			{
				for (var i = 0; i < _sparklers.Length; i++)
				{
					if (i % 2 == (_odd ? 1 : 0))
					{
						_sparklers[i].enableEmission = true;
					}
				}
				if (_odd)
				{
					_oddBurstFuse = BURST_TIME;
				}
				else
				{
					_evenBurstFuse = BURST_TIME;
				}

				_burstCount++;
			}

			private void EndBurst(bool odd)
			{
				for (var i = 0; i < _sparklers.Length; i++)
				{
					if (i % 2 == (odd ? 1 : 0))
					{
						_sparklers[i].enableEmission = false;
					}
				}
			}

			public override bool Update()
			{
				base.Update();

				if (_alternateFuse > 0f)
				{
					_alternateFuse -= Time.deltaTime;
					if (_alternateFuse <= 0f)
					{
						_odd = !_odd;

						Burst();
						// Bursts fire at 0, 0.5, and so on up to 3.0 s, making seven; the seventh,
						// an even burst, does not rearm the fuse.
						if (_burstCount < BURST_COUNT)
						{
							_alternateFuse += ALTERNATE_TIME;
						}
					}
				}
				if (_oddBurstFuse > 0f)
				{
					_oddBurstFuse -= Time.deltaTime;
					if (_oddBurstFuse <= 0f)
					{
						EndBurst(true);

						// Each end check also looks at the other group's fuse, so the routine ends
						// only when the final burst is over and nothing is still lit. Here that is
						// the even burst ending at 3.3 s.
						if (_burstCount == BURST_COUNT && _evenBurstFuse <= 0f)
						{
							return false;
						}
					}
				}
				if (_evenBurstFuse > 0f)
				{
					_evenBurstFuse -= Time.deltaTime;
					if (_evenBurstFuse <= 0f)
					{
						EndBurst(false);

						if (_burstCount == BURST_COUNT && _oddBurstFuse <= 0f)
						{
							return false;
						}
					}
				}
				return true;
			}
		}

		//---

		private void Start()
		{
			foreach (var ps in sparklers)
			{
				ps.enableEmission = false;
			}
			// Emission starts off, and the first pick happens after ROUTINE_INITIAL_DELAY.
			_routineDelayFuse = ROUTINE_INITIAL_DELAY;
		}

		private void Update()
		{
			if (_routineDelayFuse > 0f)
			{
				_routineDelayFuse -= Time.deltaTime;
				// The routine is built on the frame the delay runs out and is first stepped on the
				// next frame.
				if (_routineDelayFuse <= 0f)
				{
					var r = Random.value;
					if (r <= 0.333333f)
					{
						_routine = new AllOnRoutine(sparklers);
					}
					else if (r <= 0.666666f)
					{
						// The wave direction is a coin flip too.
						_routine = new WaveRoutine(sparklers, Random.value < 0.5f);
					}
					else
					{
						_routine = new AlternatingRoutine(sparklers);
					}
				}
			}
			else
			{
				if (!_routine.Update())
				{
					_routine = null;
					// This reset turns off AllOnRoutine's emitters and any emitter still lit when
					// a routine stops.
					foreach (var ps in sparklers)
					{
						ps.enableEmission = false;
					}
					_routineDelayFuse = ROUTINE_DELAY;
				}
			}
		}
	}
}
