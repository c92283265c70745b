/*
 * Drives the wheel of lit sectors. It sets each sector's fruit type and a value from multSecs, and
 * adds or removes player IDs on sectors as bets change. It runs the spin and stop lighting, and
 * plays idle patterns while the field is idle. OnReelsStart starts a spin, which keeps circling
 * until OnReelsStop supplies the result sectors. The stop animation then lands on the first of
 * them, flies stars to any others and reports OnFieldAnimationComplete to the state machine.
 */
namespace FruitSlots._SRC.Field
{
    using System.Collections;
    using System.Collections.Generic;
    using Data;
    using ZalmeNo;
    using ZalmeNo.Base;
    using ZalmeNo.Model;
    using ZalmeNo.Utils;
    using UnityEngine;

    public class Reels : MonoBehaviourLight
    {
        [SerializeField]
        private float _timeCyclePlay = 0.5f;
        /// <summary>
        /// Number of sectors lit one by one just before the stop sector during StopAnim.
        /// </summary>
        [SerializeField]
        private int _stopThreshold;
        /// <summary>
        /// Length of one idle light, split 40% on and 60% off; 2.5 gives 1 and 1.5 seconds.
        /// </summary>
        [SerializeField]
        private float _idleCycleTime = 2.5f;
        
        [SerializeField]
        private ReelSector[] _sectors;
        [SerializeField]
        private ReelsLuckyStarPool _stars;

        /// <summary>
        /// Server sector IDs of the result: null while spinning and set by OnReelsStop. The first
        /// entry is the stop sector.
        /// </summary>
        private uint[] _winSectors;
        private bool _isSpinning;
        private int _currentIdleAnimId;
        /// <summary>
        /// Last seen FieldIdleActive value, so idle patterns are started or stopped only on a
        /// change.
        /// </summary>
        private bool _stateActivated;

        private void Start()
        {
            Initialize();
            
            Model.EventManager.AddAction("OnReelsStart", OnReelsStart);
            Model.EventManager.AddAction<uint[]>("OnReelsStop", OnReelsStop);
            
            Model.EventManager.AddAction<int>("OnBetsClear", ClearBets);
            Model.EventManager.AddAction<int, EFruitsType, int>("OnBetsChanged", BetsChanged);
            Model.EventManager.AddAction<EFruitGameStatus>("OnGameStatusChanged", OnGameStatusChanged);
            Model.EventManager.AddAction("StopWinAnim", ResetAllSectors);
            Model.EventManager.AddAction("OnFieldIdleActiveChanged", OnFieldIdleActiveChanged);
            // Applies the current FieldIdleActive value once at startup.
            OnFieldIdleActiveChanged();
            
        }

        private void OnDestroy()
        {
            Model.EventManager.RemoveAction("OnReelsStart", OnReelsStart);
            Model.EventManager.RemoveAction<uint[]>("OnReelsStop", OnReelsStop);
            Model.EventManager.RemoveAction<int, EFruitsType, int>("OnBetsChanged", BetsChanged);
            Model.EventManager.RemoveAction<int>("OnBetsClear", ClearBets);
            Model.EventManager.RemoveAction<EFruitGameStatus>("OnGameStatusChanged", OnGameStatusChanged);
            Model.EventManager.RemoveAction("StopWinAnim", ResetAllSectors);
            Model.EventManager.RemoveAction("OnFieldIdleActiveChanged", OnFieldIdleActiveChanged);
        }



        private void Initialize()
        {
            // Paired by index with multSecs below; the loop needs at least as many sectors as the
            // 24 entries.
            int[] iconIndexes = { 5,7, 2,2, 3,3, 1,6, 6,8,3,5, 5,7,0,0,3,1,1,4,4,9,3,7 };

            int[] multSecs = { 0,0,50,0, 0,3, 0,0,3,0,0,3,0,0, 3,0,0,3,0,3,0,0,0,3 };
            
            for (int i = 0; i < iconIndexes.Length; i++)
            {
                _sectors[i].Initialize((EFruitsType)iconIndexes[i], multSecs[i]);
            }
        }

        private void OnFieldIdleActiveChanged()
        {
            var isActivated = Model.GetBool("FieldIdleActive");
            if (isActivated == _stateActivated) return;
            _stateActivated = isActivated;
            // StopAllCoroutines ends every coroutine on this component, so turning idle off also
            // stops a running spin or stop animation.
            if (isActivated) 
                StartCoroutine(PlayIdleFieldAnimation());
            else
                StopAllCoroutines();
        }

        private void ClearBets(int id)
        {
            foreach (var sector in _sectors)
            {
                sector.RemovePlayer(id);
            }
        }
        
        private void BetsChanged(int id, EFruitsType type, int count)
        {
            _sectors.ForEach(sector =>
            {
                if (sector.CurrentType != type)
                    return;

                if (count <= 0)
                {
                    sector.RemovePlayer(id);
                } else
                {
                    sector.AddPlayer(id); 
                }
                
            } );
        }
        
        private void Play()
        {
            // A second start while spinning is ignored; StopAnim clears the flag.
            if (_isSpinning) return;
            // Clearing the result keeps PlayRoundAnim circling until OnReelsStop sets it again.
            _winSectors = null;
            _isSpinning = true;
            Model.EventManager.Invoke("OnSoundManagerLoop", "round_spin");
            foreach (var sector in _sectors)
            {
                sector.ResetThis();
            }



            StartCoroutine(PlayRoundAnim(0));
        }

        private void OnGameStatusChanged(EFruitGameStatus status)
        {
            OnFieldIdleActiveChanged();
            switch (status)
            {
                case EFruitGameStatus.Bet:
                    ResetAllSectors();
                    break;
            }
        }

        private void ResetAllSectors()
        {
            _isSpinning = false;
            foreach (var sector in _sectors)
            {
                sector.ResetThis();
            }
        }

        /// <summary>
        /// Server IDs run the opposite way round: with 24 sectors, server 0 is index 23 and server
        /// 23 is index 0.
        /// </summary>
        private int TransformToSectorId(int serverSectorId)
        {
            return _sectors.Length - serverSectorId - 1;
        }
        
        private void OnReelsStart()
        {
            // Ends any idle pattern or previous spin before starting.
            StopAllCoroutines();
            Play();
        }

        private void OnReelsStop(uint[] targetSectors)
        {
            _winSectors = targetSectors;
        }

        private IEnumerator PlayRoundAnim(int startId)
        {
            
            // One lap takes _timeCyclePlay in total, e.g. 0.5 over 24 sectors is about 0.021
            // seconds per sector.
            float timePerEach = _timeCyclePlay / _sectors.Length;
            // Called with 0, this starts at the last index, so the first lap lights one sector.
            // Later laps pass Length-1, which maps to index 0, and light them all.
            for (int i = TransformToSectorId(startId); i < _sectors.Length; i++)
            {
               
                _sectors[i].PlayLight();
                yield return new WaitForSeconds(timePerEach);
            }
            // The result is checked only at the end of a lap, so the stop animation always begins
            // from index 0.
            StartCoroutine(_winSectors != null ? StopAnim() : PlayRoundAnim(_sectors.Length - 1));
        }

        private IEnumerator StopAnim()
        {
            _isSpinning = false;
            float timePerEach = _timeCyclePlay / _sectors.Length;
            var realStopId = TransformToSectorId((int) _winSectors[0]);
            
            var targetId = realStopId;
            // Backs off _stopThreshold sectors from the stop sector, wrapping below zero. With 24
            // sectors and a threshold of 5, stop 3 gives 22 and stop 10 gives 5.
            if (targetId < _stopThreshold)
            {
                targetId = realStopId - _stopThreshold;
                if (targetId < 0)
                {
                    targetId = _sectors.Length + targetId;
                }
            }
            else
            {
                targetId -= _stopThreshold;
            }
            
            // Lights from index 0 up to the start of the final run.
            for (int i = 0; i < targetId; i++)
            {
                
                _sectors[i].PlayLight();
                yield return new WaitForSeconds(timePerEach);
            }
            
            // The final run wraps past the last index and ends with targetId on the stop sector:
            // from 22 with threshold 5 it lights 22, 23, 0, 1, 2 and ends at 3.
            for (int i = 0; i < _stopThreshold; i++)
            {
                _sectors[targetId].PlayLight();
                targetId++;
                if (targetId > _sectors.Length - 1)
                {
                    targetId = 0;
                }
                yield return new WaitForSeconds(timePerEach);
            }
            _sectors[targetId].PlayWinEffect();
            Model.EventManager.Invoke("OnSoundManagerStop", "round_spin");
            // A star from the stop sector reaches each extra result sector in turn, and each one
            // is lit when its star finishes.
            if (_winSectors.Length > 1)
            {
                Model.EventManager.Invoke("OnSoundManagerPlay", "lucky_win");
                var sectorFrom = _sectors[TransformToSectorId((int)_winSectors[0])];
                
                for (int i = 1; i < _winSectors.Length; i++)
                {
                    var sectorToIndex = TransformToSectorId((int)_winSectors[i]);
                    var star = _stars.GetItem();
                    Model.EventManager.Invoke("OnSoundManagerPlay", "lucky_sparkle");
                    star.Play(sectorFrom.transform.position, _sectors[sectorToIndex].transform.position);
                    yield return new WaitForSeconds(star.TimePlayAnim);
                    _sectors[sectorToIndex].PlayWinEffect();
                    
                }
            }

            // The PlayStop state moves to Win on this.
            Settings.Fsm.Invoke("OnFieldAnimationComplete");
        }

        private IEnumerator PlayIdleFieldAnimation()
        {
            // Integer Random.Range excludes 3, so the first pattern is 0, 1 or 2; the patterns
            // then follow in the cycle 0, 1, 2.
            _currentIdleAnimId = Random.Range(0, 3);
            _stateActivated = true;
            int currentStartIndex = 0;
            float timeIdleOpen = _idleCycleTime * 0.4f;
            float timeIdleClose = _idleCycleTime * 0.6f;
            // Runs until StopAllCoroutines ends it.
            while (true)
            {
                currentStartIndex = 0;
                if (_currentIdleAnimId == 0)
                {
                    for (int i = 0; i < 24; i++)
                    {
                        for (int j = 0; j < 4; j++)
                        {
                            // Four lights 6 apart: with 24 sectors they sit a quarter turn apart
                            // and step forward one sector every 0.8 seconds.
                            var currentIdx = (currentStartIndex + j * 6) % _sectors.Length;
                            
                            _sectors[currentIdx].PlayIdleLight(timeIdleOpen, timeIdleClose);

                        }

                        yield return new WaitForSeconds(0.8f);
                        currentStartIndex = (currentStartIndex + 1) % _sectors.Length;
                    }
                    _currentIdleAnimId++;
                }
                
                if (_currentIdleAnimId == 1)
                {
                    for (int i = 0; i < 24; i++)
                    {
                        for (int j = 0; j < 4; j++)
                        {
                            var currentIdx = (currentStartIndex + j * 6) % _sectors.Length;
                            // Same spacing but in neighbouring pairs, stepping two sectors every
                            // 1.55 seconds.
                            var nextIdx = (currentIdx + 1) % _sectors.Length;

                            _sectors[currentIdx].PlayIdleLight(timeIdleOpen, timeIdleClose);
                            _sectors[nextIdx].PlayIdleLight(timeIdleOpen, timeIdleClose);

                        }

                        yield return new WaitForSeconds(1.55f);
                        currentStartIndex = (currentStartIndex + 2) % _sectors.Length;
                    }

                    _currentIdleAnimId++;
                }

                if (_currentIdleAnimId == 2)
                {
                    // Lights even and odd indices in turn, switching every 2 seconds.
                    bool even = true;
                    for (int i = 0; i < 24; i++)
                    {
                        for (int j = 0; j < _sectors.Length; j++)
                        {
                            if (even && (j % 2 == 0))
                            {
                                _sectors[j].PlayIdleLight(timeIdleOpen, timeIdleClose);
                            }

                            if (!even && (j % 2 != 0))
                            {
                                _sectors[j].PlayIdleLight(timeIdleOpen, timeIdleClose);
                            }
                        }

                        yield return new WaitForSeconds(2);
                        even = !even;
                    }

                    _currentIdleAnimId = 0;
                }
            }
        }
    }
}
