/*
 * Holds one dashboard announcement as values that are read-only from outside. The internal
 * constructor takes every value, and the public one starts a new post.
 */
using System;

namespace Obrovio.CMS.DAL {
  public class DashboardAnnouncementRow {
    public int AnnouncementId { get; private set; }
    public DateTime Date { get; private set; }
    public string UserName { get; private set; }
    public string Post { get; private set; }
    public int UserId { get; private set; }

    internal DashboardAnnouncementRow(int announcementId, DateTime date, string userName, string post, int userId) {
      this.AnnouncementId = announcementId;
      this.Date = date;
      this.UserName = userName;
      this.Post = post;
      this.UserId = userId;
    }

    public DashboardAnnouncementRow(string userName, string post, int userId) {
      // A new row gets id 0 and DateTime.Now, which is local time rather than UTC.
      this.AnnouncementId = 0;
      this.Date = DateTime.Now;
      this.UserName = userName;
      this.Post = post;
      this.UserId = userId;
    }
  }
}
