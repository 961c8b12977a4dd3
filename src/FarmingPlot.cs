using UnityEngine;

namespace Elvinor.FrogeSurvivors {
	/// <summary>
	/// One farm plot. It holds a planted seed and grows it while the crop is watered. Once the
	/// crop is fully grown, the plot harvests it into exp or a weapon and is free again.
	/// FarmingPlotManager ticks the growth of every registered plot.
	/// </summary>
	public class FarmingPlot : MonoBehaviour {
		/// <summary>
		/// Shows the crop's growth sprites, tinted with the seed's plantTint.
		/// </summary>
		[SerializeField] private SpriteRenderer cropRenderer;

		private Seed m_plantedSeed;
		private float m_growthPercent;
		private float m_timeSinceWatered;
		private float m_petFastGrowBonus;
		private float m_petFertilizerBonus;

		/// <summary>
		/// The seed growing here, or null for an empty plot. It is still set while OnCropHarvest
		/// runs.
		/// </summary>
		public Seed PlantedSeed => m_plantedSeed;
		public bool IsOccupied => m_plantedSeed != null;
		public bool IsWeapon => IsOccupied && m_plantedSeed.IsWeapon;

		/// <summary>
		/// From 0 when planted to 1 when fully grown.
		/// </summary>
		public float GrowthPercent => m_growthPercent;
		public bool IsFullyGrown => m_growthPercent >= 1f;

		/// <summary>
		/// True for a crop that is still growing once its water has run out since planting or the
		/// last watering. The CropThirst stat shortens that time as it goes up.
		/// </summary>
		public bool NeedsWater => IsOccupied && !IsFullyGrown && m_timeSinceWatered > Singleton<PlayerStats>.Instance.GetPercentageStatInverseResult(m_plantedSeed.waterFrequency, StatType.CropThirst);

		public bool HasPetFastGrow => m_petFastGrowBonus > 0f;
		public bool HasPetFertilizer => m_petFertilizerBonus > 0f;

		private void Start() {
			// Start runs only once the plot is active, so a plot in a locked segment registers when
			// the segment is unlocked.
			Singleton<FarmingPlotManager>.Instance.AddPlot(this);
		}

		/// <summary>
		/// The player passes a_byPlayer as true and pets leave it false. The plot handles both the
		/// same way.
		/// </summary>
		public void PlantSeed(Seed a_seed, bool a_byPlayer = false) {
			m_plantedSeed = a_seed;
			m_timeSinceWatered = 0f;
			cropRenderer.color = a_seed.plantTint;
			UpdateSprite();

			Singleton<FarmingPlotManager>.Instance.OnCropPlant(this);
		}

		/// <summary>
		/// The player passes a_byPlayer as true and pets leave it false. The plot handles both the
		/// same way.
		/// </summary>
		public void WaterCrop(bool a_byPlayer = false) {
			m_timeSinceWatered = 0f;

			Singleton<FarmingPlotManager>.Instance.OnCropWater(this);
		}

		/// <summary>
		/// A crop that is not thirsty grows by a_deltaTime / growthTime, sped up by the
		/// CropGrowthSpeed stat and the pet fast grow bonus. A fully grown crop is harvested.
		/// </summary>
		public void UpdateGrowth(float a_deltaTime) {
			if (!IsOccupied) {
				return;
			}

			if (!NeedsWater) {
				float growthSpeed = Singleton<PlayerStats>.Instance.GetPercentageStatResult(1f + m_petFastGrowBonus, StatType.CropGrowthSpeed);
				m_growthPercent = Mathf.Min(1f, m_growthPercent + a_deltaTime / m_plantedSeed.growthTime * growthSpeed);
				UpdateSprite();
			}
			m_timeSinceWatered += a_deltaTime;

			if (IsFullyGrown) {
				Harvest();
			}
		}

		/// <summary>
		/// a_percentage is a decimal, so 0.2 makes the current crop grow 20% faster.
		/// </summary>
		public void ApplyPetFastGrow(float a_percentage) {
			m_petFastGrowBonus = a_percentage;
		}

		/// <summary>
		/// a_percentage is a decimal, so 0.2 gives 20% more yield for the current crop.
		/// </summary>
		public void ApplyPetFertilizer(float a_percentage) {
			m_petFertilizerBonus = a_percentage;
		}

		/// <summary>
		/// The crop is fully grown at once, and the next growth update harvests it.
		/// </summary>
		public void MatureInstantly() {
			m_growthPercent = 1f;
			UpdateSprite();
		}

		/// <summary>
		/// Each sprite covers a third of the growth: start, then mid, then finish.
		/// </summary>
		private void UpdateSprite() {
			if (m_growthPercent < 1f / 3f) {
				cropRenderer.sprite = m_plantedSeed.growthStartSprite;
			} else if (m_growthPercent < 2f / 3f) {
				cropRenderer.sprite = m_plantedSeed.growthMidSprite;
			} else {
				cropRenderer.sprite = m_plantedSeed.growthFinishSprite;
			}
		}

		private void Harvest() {
			FarmingPlotManager plotManager = Singleton<FarmingPlotManager>.Instance;
			bool isWeapon = IsWeapon;

			if (isWeapon) {
				Singleton<WeaponDropEmitter>.Instance.EmitLoot(m_plantedSeed.weaponPrefab, transform.position);
			} else {
				// The pet fertilizer bonus is added to the base yield, and then the CropYield stat
				// scales the result.
				float cropYield = Singleton<PlayerStats>.Instance.GetPercentageStatResult(m_plantedSeed.cropYield * (1f + m_petFertilizerBonus), StatType.CropYield);
				Singleton<ExpEmitter>.Instance.EmitLoot(transform.position, cropYield);
			}

			plotManager.OnCropHarvest(this);
			if (isWeapon) {
				plotManager.OnWeaponHarvest(this);
			}

			// The plot is free again.
			m_plantedSeed = null;
			m_growthPercent = 0f;
			m_petFastGrowBonus = 0f;
			m_petFertilizerBonus = 0f;
			cropRenderer.sprite = null;
		}
	}
}
