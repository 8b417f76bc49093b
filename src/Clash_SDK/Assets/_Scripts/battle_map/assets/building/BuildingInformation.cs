/*
 * Builds display strings for a building's info panel. It looks up English text templates in
 * TextModel by name and puts values from the building's model in place of "<number>".
 * ResourceInformation adds storage and production lines for resource buildings.
 */
using System;
using System.Text;
 
 
public class BuildingInformation {
	
	protected const string NUMBER_KEY_WORD = "<number>";
	protected const string RESOURCE_KEY_WORD = "<resource>";
	
	protected Building building;

	public BuildingInformation(Building building) {
		this.building = building;
	}

	public string getName() {
		return building.buildingModel.Name;
	}

	public string getLevel() {
		return building.buildingModel.Level.ToString();
	}
	
	public string getDescription() {
		return TextModel.findByProperty("Name", building.buildingModel.InfoTID).EN;
	}

	public string getHitPoints() {
		string hp = TextModel.findByProperty("Name", "TID_HIT_POINTS").EN;
		
		StringBuilder sb = new StringBuilder();
		int h = building.buildingModel.Hitpoints;
		// Shows the model's Hitpoints as both current and maximum, for example 400/400, rather
		// than the building's live hit points.
		sb.Append(h).Append("/").Append(h);
		
		hp = hp.Replace(NUMBER_KEY_WORD, sb.ToString());
		return hp;
	}
	
}
public class ResourceInformation : BuildingInformation {
	
	public ResourceInformation(Building building) : base(building) {}
	
	public string getResourceStorageCapacity() {
		// The building must be a BuildingResource. The current amount comes from its collector and
		// the maximum from the model, for example 1200/5000.
		BuildingResource sb = (BuildingResource) building;
		
		string maxCap = TextModel.findByProperty("Name", "TID_RESOURCE_STORAGE_CAPACITY").EN;
		
		StringBuilder sb2 = new StringBuilder();
		int max = building.buildingModel.ResourceMax;
		sb2.Append(sb.getCollector().getAmount()).Append("/").Append(max);
		maxCap = maxCap.Replace(NUMBER_KEY_WORD, sb2.ToString());

		return maxCap;
	}
	
	public string getProductionRate() {
		string prod = TextModel.findByProperty("Name", "TID_PRODUCTION_RATE").EN;
		
		StringBuilder sb2 = new StringBuilder();
		int rate = building.buildingModel.ResourcePerHour;
		sb2.Append(rate);
		prod = prod.Replace(NUMBER_KEY_WORD, sb2.ToString());
		
		return prod;
	}
}
